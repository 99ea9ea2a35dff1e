// Stands in for the Krypton toolkit (ComponentFactory.Krypton.Toolkit), which no package registry serves.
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
}
