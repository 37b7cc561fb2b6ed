namespace EllaVio.HelperClasses
{
    /// <summary>
    /// Seven insertion options numbered 0 to 6. Door is the default value.
    /// </summary>
    public enum InsertionOption
    {
        Door,
        FrameColumn, 
        Footing,
        FrameBeamSystem,
        FrameBeam,
        FrameWall,
        Column
    }
}
