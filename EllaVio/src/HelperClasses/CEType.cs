/*
 * Lists element kinds numbered from 0. default(CEType) is Line, not None, which is 11.
 */
namespace EllaVio.HelperClasses
{
    public enum CEType
    {
        Line,
        Arc,
        Circle,
        Text,
        Ellipse,
        Polyline,
        Family,
        Grid,
        PropertyLine,
        Level,
        CustomFamily,
        None,
        StickFrame
    }
}
