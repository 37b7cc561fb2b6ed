namespace EllaVio.HelperClasses
{
    /// <summary>
    /// Five length units numbered 0 to 4. Metre is the default value.
    /// </summary>
    public enum IFCUnits
    {
        Metre,
        Centimetre,
        Millimetre,
        Foot,
        Inch
    }
}
