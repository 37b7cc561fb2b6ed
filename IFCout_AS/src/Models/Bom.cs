namespace IFCout_AS.Models
{
    /// <summary>
    /// The source file single bom row items in the bom file.
    /// </summary>
    public enum BOMField
    {
        /// <summary>
        /// Values follow declaration order, so adding a field anywhere but the end renumbers every
        /// field after it.
        /// </summary>
        Category,
        Cost,
        Count,
        Volume,
        Spec,
        LineNumber,
        LongDescription,
        Length,
        Manufacturer,
        Insulation,
        Standard,
        Schedule,
        MaterialName,
        MaterialUnitWeight,
        Tag,
        Name,
        UnitPrice,
        PressureClass,
        NominalSize
    };

    public enum CostUnit
    {
        Length,
        Volume,
        Weight,
        Number
    }
}
