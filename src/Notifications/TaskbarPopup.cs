/*
 * Shows a skinned popup notification and, unless silenced, plays two short beeps. Each call builds
 * a new TaskbarNotifier, sets its background and close-button bitmaps, places the title and
 * content text areas, hooks the click events, then shows it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using CustomUIControls;
using Vellanex.EvleLin.Properties;

namespace Notifications
{
	internal class TaskbarPopup
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ShowPopup(string title, string titlePrefix, string content, bool silent, int seconds)
		{
			TaskbarNotifier taskbarNotifier = new TaskbarNotifier();
			// Magenta is passed as the key colour for the skin bitmap, and the close bitmap uses
			// the same key.
			taskbarNotifier.SetBackgroundBitmap(Resources.popupskin, Color.FromArgb(255, 0, 255));
			taskbarNotifier.SetCloseBitmap(Resources.poppupclose, Color.FromArgb(255, 0, 255), new Point(198, 9));
			taskbarNotifier.TitleRectangle = new Rectangle(60, 5, 145, 20);
			taskbarNotifier.ContentRectangle = new Rectangle(74, 25, 141, 80);
			taskbarNotifier.TitleClick += OnTitleClick;
			taskbarNotifier.ContentClick += OnContentClick;
			taskbarNotifier.CloseClick += OnCloseClick;
			taskbarNotifier.CloseClickable = true;
			taskbarNotifier.TitleClickable = false;
			taskbarNotifier.ContentClickable = false;
			taskbarNotifier.EnableSelectionRectangle = false;
			taskbarNotifier.KeepVisibleOnMousOver = true;
			taskbarNotifier.ReShowOnMouseOver = true;
			// The prefix goes before the title, and seconds is scaled to milliseconds, so 5 gives
			// 5000, placed between two 500 values.
			taskbarNotifier.Show(titlePrefix + title, content, 500, seconds * 1000, 500);
			// Silent skips only the beeps, since the popup is already showing by this point.
			if (silent)
			{
				return;
			}
			Console.Beep(3000, 70);
			Console.Beep(3300, 70);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnCloseClick(object sender, EventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnTitleClick(object sender, EventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnContentClick(object sender, EventArgs e)
		{
		}
	}
}
