namespace EllaVio.HelperClasses
{
    /// <summary>
    /// Four extrusion kinds numbered 0 to 3. Extrude is the default value.
    /// </summary>
    public enum ExtrudeType
    {
        Extrude,
        Sweep,
        Revolve,
        Loft
            
    }
}
