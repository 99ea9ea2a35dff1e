/*
 * Pairs a display name with a Krypton palette mode. ToString returns the name, so a list or combo
 * box shows it, and ApplyPaletteMode writes the stored mode to the manager passed in.
 */
using System;
using System.Runtime.CompilerServices;
using ComponentFactory.Krypton.Toolkit;

namespace Themes
{
	[Serializable]
	internal class PaletteItem
	{
		private string name;
		private PaletteModeManager paletteMode;
		public string Nome
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return name;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				name = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PaletteModeManager GetPaletteMode()
		{
			return paletteMode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPaletteMode(PaletteModeManager mode)
		{
			paletteMode = mode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PaletteItem(string name, PaletteModeManager mode)
		{
			paletteMode = mode;
			this.name = name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return Nome;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyPaletteMode(KryptonManager manager)
		{
			// The mode is read through the getter, so a later SetPaletteMode call changes what
			// gets applied here.
			manager.GlobalPaletteMode = GetPaletteMode();
		}
	}
}
