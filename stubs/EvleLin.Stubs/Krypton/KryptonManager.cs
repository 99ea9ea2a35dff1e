// Stands in for the Krypton toolkit (ComponentFactory.Krypton.Toolkit), which no package registry serves.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    /// <summary>
    /// Holds the palette mode shared by all Krypton forms. Setting GlobalPaletteMode recolours every open
    /// KryptonForm with its KryptonPanels and KryptonHeaders; forms loaded later take the mode too.
    /// </summary>
    public class KryptonManager : Component
    {
        // Per mode: back and fore colour of forms and panels, then of headers.
        private static readonly Dictionary<PaletteModeManager, Color[]> Colours = new Dictionary<PaletteModeManager, Color[]>
        {
            { PaletteModeManager.ProfessionalSystem, new[] { SystemColors.Control, SystemColors.ControlText, SystemColors.ActiveCaption, SystemColors.ActiveCaptionText } },
            { PaletteModeManager.Office2007Blue, new[] { Color.FromArgb(191, 219, 255), Color.FromArgb(21, 66, 139), Color.FromArgb(101, 147, 207), Color.White } },
            { PaletteModeManager.Office2007Silver, new[] { Color.FromArgb(221, 224, 230), Color.FromArgb(59, 59, 59), Color.FromArgb(152, 159, 172), Color.White } },
            { PaletteModeManager.Office2007Black, new[] { Color.FromArgb(83, 83, 83), Color.White, Color.FromArgb(30, 30, 30), Color.White } },
            { PaletteModeManager.SparkleBlue, new[] { Color.FromArgb(42, 66, 102), Color.White, Color.FromArgb(20, 35, 60), Color.FromArgb(255, 200, 60) } },
        };

        private static PaletteModeManager mode = PaletteModeManager.ProfessionalSystem;

        public PaletteModeManager GlobalPaletteMode
        {
            get { return mode; }
            set
            {
                mode = value;
                foreach (Form form in Application.OpenForms)
                    if (form is KryptonForm)
                        Apply(form);
            }
        }

        /// <summary>Colours the control and its Krypton panels and headers in the current mode.</summary>
        internal static void Apply(Control control)
        {
            Color[] set = Colours[mode];
            if (control is KryptonHeader)
            {
                control.BackColor = set[2];
                control.ForeColor = set[3];
            }
            else if (control is KryptonForm || control is KryptonPanel)
            {
                control.BackColor = set[0];
                control.ForeColor = set[1];
            }
            foreach (Control child in control.Controls)
                Apply(child);
        }
    }

    /// <summary>A Form that takes the KryptonManager's palette mode when it loads.</summary>
    public class KryptonForm : Form
    {
        /// <summary>Extra caption text; kept.</summary>
        public string TextExtra { get; set; }

        protected override void OnLoad(System.EventArgs e)
        {
            KryptonManager.Apply(this);
            base.OnLoad(e);
        }
    }
}
