namespace IFCout_AS.HelperClasses
{
    /// <summary>
    /// An element of ExportOptionsView.PropertyTreeElements, which is never set or read, so it
    /// carries nothing.
    /// </summary>
    public class PropertyTree
    {
    }
}
