namespace IFCout_AS.HelperClasses
{
    /// <summary>
    /// The parts read from one drawing. EllaVioGV._databaseIds is its only use and is never read,
    /// so it carries nothing.
    /// </summary>
    public class DatabaseIds
    {
    }
}
