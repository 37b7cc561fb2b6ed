/*
 * Three connection modes numbered 0 to 2. default(ConnectionMode) is Auto.
 */
namespace EllaVio.HelperClasses
{
    public enum ConnectionMode
    {
        Auto,
        Manual,
        Insert
    }
}
