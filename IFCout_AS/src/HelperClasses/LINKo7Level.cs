namespace IFCout_AS.HelperClasses
{
    /// <summary>
    /// A drawing level. ElementDataFile and ElementData keep fields of this type and never read
    /// them, so it carries nothing.
    /// </summary>
    public class LINKo7Level
    {
    }
}
