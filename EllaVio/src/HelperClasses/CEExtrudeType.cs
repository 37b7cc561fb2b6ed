/*
 * Names two extrusion kinds, Extrude as 0 and Revlove as 1.
 */
namespace EllaVio.HelperClasses
{
    public enum CEExtrudeType
    {
        Extrude,
        Revlove
    }
}
