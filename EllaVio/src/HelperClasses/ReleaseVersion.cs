namespace EllaVio.HelperClasses
{
    /// <summary>
    /// Release values are numbered in declaration order, so IFC2x2 (2) compares above IFC4 (1).
    /// </summary>
    public enum ReleaseVersion
    {
        IFC2x3, 
        IFC4,
        IFC2x2
    }
}
