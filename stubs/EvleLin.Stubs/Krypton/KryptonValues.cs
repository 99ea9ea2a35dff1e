// Stands in for the Krypton toolkit (ComponentFactory.Krypton.Toolkit), which no package registry serves.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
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

        /// <summary>Colour of the image drawn transparent.</summary>
        public Color ImageTransparentColor
        {
            get { return transparent; }
            set { transparent = value; show(Transparent(image, transparent)); }
        }

        /// <summary>A copy of the image with the colour made transparent, or the image itself when no colour is given.</summary>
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

    /// <summary>Heading (the header's Text), description and image of a KryptonHeader.</summary>
    public class HeaderValues
    {
        private readonly KryptonHeader owner;
        private string description;
        private Image image;

        internal HeaderValues(KryptonHeader owner)
        {
            this.owner = owner;
        }

        public string Heading { get { return owner.Text; } set { owner.Text = value; } }
        public string Description { get { return description; } set { description = value; owner.Fit(); } }
        public Image Image { get { return image; } set { image = value; owner.Fit(); } }
    }

    /// <summary>Text settings: MultiLine shows the text's line breaks; Color1 is the text colour (Color2 kept).</summary>
    public class PaletteText
    {
        private readonly Action changed;
        private InheritBool multiLine;
        private Color color1 = Color.Empty;

        internal PaletteText(Action changed)
        {
            this.changed = changed;
        }

        public InheritBool MultiLine { get { return multiLine; } set { multiLine = value; changed(); } }
        public Color Color1 { get { return color1; } set { color1 = value; changed(); } }
        public Color Color2 { get; set; }
    }

    /// <summary>Content settings: Font becomes the control's font; Padding is kept.</summary>
    public class PaletteContent
    {
        private readonly Control owner;
        private Font font;

        internal PaletteContent(Control owner, Action changed)
        {
            this.owner = owner;
            ShortText = new PaletteText(changed);
        }

        public PaletteText ShortText { get; }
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
        internal ContentState(Control owner, Action changed)
        {
            Content = new PaletteContent(owner, changed);
        }

        public PaletteContent Content { get; }
    }

    /// <summary>State of a label: its short and long text and its image effect.</summary>
    public class LabelState
    {
        internal LabelState(Action changed)
        {
            ShortText = new PaletteText(changed);
            LongText = new PaletteText(changed);
            Image = new PaletteImage(changed);
        }

        public PaletteText ShortText { get; }
        public PaletteText LongText { get; }
        public PaletteImage Image { get; }
    }

    public class PaletteImage
    {
        private readonly Action changed;
        private PaletteImageEffect effect;

        internal PaletteImage(Action changed)
        {
            this.changed = changed;
        }

        public PaletteImageEffect Effect { get { return effect; } set { effect = value; changed(); } }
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
