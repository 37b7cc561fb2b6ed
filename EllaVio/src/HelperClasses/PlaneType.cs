namespace EllaVio.HelperClasses
{
    /// <summary>
    /// Three coordinate planes numbered 0 to 2. XY is the default value.
    /// </summary>
    public  enum PlaneType
    {
        XY,
        XZ,
        YZ
    }
}
