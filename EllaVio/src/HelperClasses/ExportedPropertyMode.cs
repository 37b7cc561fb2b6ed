/*
 * Three exported-property modes numbered 0 to 2. Component is the default value.
 */
namespace EllaVio.HelperClasses
{
    public enum ExportedPropertyMode
    {
        Component,
        Standard,
        Tabbed
    }
}
