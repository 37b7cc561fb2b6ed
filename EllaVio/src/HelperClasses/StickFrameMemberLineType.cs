namespace EllaVio.HelperClasses
{
    /// <summary>
    /// Two member line kinds: sflLine is 0 and the default, and sflArc is 1.
    /// </summary>
    public enum StickFrameMemberLineType
    {
        sflLine,
        sflArc
    }
}
