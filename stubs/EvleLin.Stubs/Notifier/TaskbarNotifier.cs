// Stands in for the TaskbarNotifier pop-up control (CustomUIControls), which no package registry serves.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CustomUIControls
{
    /// <summary>
    /// Borderless top-most pop-up at the bottom right of the working area, shaped by its background
    /// bitmap; Show fades it in, keeps it, fades it out and closes it.
    /// </summary>
    public class TaskbarNotifier : Form
    {
        private enum Phase { Appearing, Visible, Disappearing }

        private readonly Timer timer = new Timer { Interval = 40 };
        private Bitmap background;
        private Bitmap closeImage;
        private Point closeLocation;
        private string title;
        private string content;
        private int showMs, stayMs, hideMs, phaseStart;
        private Phase phase;

        public TaskbarNotifier()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            DoubleBuffered = true;
            timer.Tick += OnTimer;
        }

        public event EventHandler CloseClick;
        public event EventHandler TitleClick;
        public event EventHandler ContentClick;

        public Rectangle TitleRectangle { get; set; }
        public Rectangle ContentRectangle { get; set; }
        public bool CloseClickable { get; set; }
        public bool TitleClickable { get; set; }
        public bool ContentClickable { get; set; }

        /// <summary>Kept; no selection frame is drawn.</summary>
        public bool EnableSelectionRectangle { get; set; }

        /// <summary>Does not start hiding while the mouse is over the pop-up.</summary>
        public bool KeepVisibleOnMousOver { get; set; }

        /// <summary>Shows the pop-up fully again when the mouse comes over it while it hides.</summary>
        public bool ReShowOnMouseOver { get; set; }

        protected override bool ShowWithoutActivation => true;

        private Rectangle CloseBounds => closeImage == null ? Rectangle.Empty : new Rectangle(closeLocation, closeImage.Size);

        /// <summary>Sizes the pop-up to the bitmap; pixels of the given colour are left out of its shape.</summary>
        public void SetBackgroundBitmap(Image image, Color transparencyColor)
        {
            background = new Bitmap(image);
            Size = background.Size;
            var shape = new Region(Rectangle.Empty);
            int key = transparencyColor.ToArgb();
            for (int y = 0; y < background.Height; y++)
            {
                for (int x = 0; x < background.Width; x++)
                {
                    int start = x;
                    while (x < background.Width && background.GetPixel(x, y).ToArgb() != key)
                        x++;
                    if (x > start)
                        shape.Union(new Rectangle(start, y, x - start, 1));
                }
            }
            Region = shape;
        }

        public void SetCloseBitmap(Image image, Color transparencyColor, Point position)
        {
            closeImage = new Bitmap(image);
            closeImage.MakeTransparent(transparencyColor);
            closeLocation = position;
        }

        public void Show(string titleText, string contentText, int timeToShow, int timeToStay, int timeToHide)
        {
            title = titleText;
            content = contentText;
            showMs = timeToShow;
            stayMs = timeToStay;
            hideMs = timeToHide;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width, area.Bottom - Height);
            Opacity = 0;
            Begin(Phase.Appearing);
            Show();
            timer.Start();
        }

        private void Begin(Phase next)
        {
            phase = next;
            phaseStart = Environment.TickCount;
        }

        private void OnTimer(object sender, EventArgs e)
        {
            int elapsed = Environment.TickCount - phaseStart;
            bool over = Bounds.Contains(Cursor.Position);
            if (phase == Phase.Appearing)
            {
                Opacity = Math.Min(1.0, (double)elapsed / Math.Max(1, showMs));
                if (elapsed >= showMs)
                    Begin(Phase.Visible);
            }
            else if (phase == Phase.Visible)
            {
                if (elapsed >= stayMs && !(KeepVisibleOnMousOver && over))
                    Begin(Phase.Disappearing);
            }
            else if (ReShowOnMouseOver && over)
            {
                Opacity = 1;
                Begin(Phase.Visible);
            }
            else if (elapsed >= hideMs)
            {
                timer.Stop();
                Close();
            }
            else
            {
                Opacity = 1 - (double)elapsed / hideMs;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (CloseClickable && CloseBounds.Contains(e.Location))
            {
                CloseClick?.Invoke(this, EventArgs.Empty);
                timer.Stop();
                Close();
            }
            else if (TitleClickable && TitleRectangle.Contains(e.Location))
            {
                TitleClick?.Invoke(this, EventArgs.Empty);
            }
            else if (ContentClickable && ContentRectangle.Contains(e.Location))
            {
                ContentClick?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (background != null)
                e.Graphics.DrawImage(background, 0, 0, background.Width, background.Height);
            if (closeImage != null)
                e.Graphics.DrawImage(closeImage, closeLocation.X, closeLocation.Y, closeImage.Width, closeImage.Height);
            using (var bold = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, title, bold, TitleRectangle, Color.Black, TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            TextRenderer.DrawText(e.Graphics, content, Font, ContentRectangle, Color.Black,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
