namespace EllaVio.HelperClasses
{
    /// <summary>
    /// The product GeneralUtils.SetAcadType reads from ACADPREFIX. PLAIN is plain AutoCAD.
    /// </summary>
    internal enum AcadVersionType
    {
        PLAIN,
        PLANT,
        MEP,
        ARC
    }

    /// <summary>
    /// The one category the Revit link classes name.
    /// </summary>
    public enum BuiltInCategory
    {
        OST_Columns
    }
}
