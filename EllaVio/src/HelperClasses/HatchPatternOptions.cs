namespace EllaVio.HelperClasses
{
    /// <summary>
    /// With no access modifier this enum is internal to its assembly. Its values run 0 to 2.
    /// </summary>
    enum HatchPatternOptions
    {
        All,
        None,
        MaxNum
    }
}
