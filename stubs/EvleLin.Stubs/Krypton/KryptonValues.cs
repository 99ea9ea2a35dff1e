// Stands in for the Krypton toolkit (ComponentFactory.Krypton.Toolkit), which no package registry serves.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    /// <summary>Colour sets that KryptonManager.GlobalPaletteMode can apply.</summary>
    public enum PaletteModeManager { ProfessionalSystem, Office2007Blue, Office2007Silver, Office2007Black, SparkleBlue }

    public enum HeaderStyle { Form, Secondary }

    public enum LabelStyle { NormalPanel }

    public enum InheritBool { Inherit, True, False }

    /// <summary>Disabled draws the image greyed out.</summary>
    public enum PaletteImageEffect { Inherit, Disabled }

    public enum PaletteBackStyle { GridBackgroundList, GridBackgroundSheet }

    public enum DataGridViewStyle { Sheet }

    public enum GridStyle { Sheet }

    /// <summary>
    /// Text and image of a button, label or check box: Text is the control's own Text, so setting
    /// either one first gives the same result; Image is shown by the control.
    /// </summary>
    public class ContentValues
    {
        private readonly Control owner;
        private readonly Action<Image> show;
        private Image image;
        private Color transparent = Color.Empty;

        internal ContentValues(Control owner, Action<Image> show)
        {
            this.owner = owner;
            this.show = show;
        }

        public string Text { get { return owner.Text; } set { owner.Text = value; } }
        public string ExtraText { get; set; }
        public ImageStates ImageStates { get; } = new ImageStates();
        public Image Image { get { return image; } set { image = value; show(Transparent(image, transparent)); } }

        public Color ImageTransparentColor { get { return transparent; } set { transparent = value; show(Transparent(image, transparent)); } }

        /// <summary>A copy of the image with the colour made transparent (the image itself when no colour is set).</summary>
        internal static Image Transparent(Image image, Color color)
        {
            if (image == null || color.IsEmpty)
                return image;
            var copy = new Bitmap(image);
            copy.MakeTransparent(color);
            return copy;
        }
    }

    /// <summary>Images for a checked button; kept, since the buttons here are never checked.</summary>
    public class ImageStates
    {
        public Image ImageCheckedNormal { get; set; }
        public Image ImageCheckedPressed { get; set; }
        public Image ImageCheckedTracking { get; set; }
    }

    /// <summary>Heading (the header's Text), description and image of a KryptonHeader; the last two are kept.</summary>
    public class HeaderValues
    {
        private readonly KryptonHeader owner;

        internal HeaderValues(KryptonHeader owner)
        {
            this.owner = owner;
        }

        public string Heading { get { return owner.Text; } set { owner.Text = value; } }
        public string Description { get; set; }
        public Image Image { get; set; }
    }

    /// <summary>Text settings: MultiLine shows the text's line breaks; Color1 is the text colour (Color2 kept).</summary>
    public class PaletteText
    {
        public InheritBool MultiLine { get; set; }
        public Color Color1 { get; set; }
        public Color Color2 { get; set; }
    }

    /// <summary>Content settings: Font becomes the control's font; Padding is kept.</summary>
    public class PaletteContent
    {
        private readonly Control owner;
        private Font font;

        internal PaletteContent(Control owner)
        {
            this.owner = owner;
        }

        public PaletteText ShortText { get; } = new PaletteText();
        public Padding Padding { get; set; }

        public Font Font
        {
            get { return font; }
            set { font = value; if (value != null) owner.Font = value; }
        }
    }

    /// <summary>State of a header or text box.</summary>
    public class ContentState
    {
        internal ContentState(Control owner)
        {
            Content = new PaletteContent(owner);
        }

        public PaletteContent Content { get; }
    }

    /// <summary>State of a label: its short and long text and its image effect.</summary>
    public class LabelState
    {
        public PaletteText ShortText { get; } = new PaletteText();
        public PaletteText LongText { get; } = new PaletteText();
        public PaletteImage Image { get; } = new PaletteImage();
    }

    public class PaletteImage
    {
        public PaletteImageEffect Effect { get; set; }
    }

    /// <summary>Grid styles; kept, the grid draws as a plain DataGridView.</summary>
    public class DataGridViewStyles
    {
        public DataGridViewStyle Style { get; set; }
        public PaletteBackStyle StyleBackground { get; set; }
        public GridStyle StyleColumn { get; set; }
        public GridStyle StyleDataCells { get; set; }
        public GridStyle StyleRow { get; set; }
    }

    public class GridState
    {
        public PaletteBackStyle BackStyle { get; set; }
    }
}
