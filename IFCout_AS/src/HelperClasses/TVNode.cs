namespace IFCout_AS.HelperClasses
{
    /// <summary>
    /// A node of the type tree. EllaVioGV.tvn is its only use and is never read, so it carries
    /// nothing.
    /// </summary>
    public class TVNode
    {
    }
}
