namespace EllaVio.HelperClasses
{
    /// <summary>
    /// Six frame member kinds numbered 0 to 5. sfColumn is the default value.
    /// </summary>
    public enum StickFrameMemberType
    {
        sfColumn,
        sfBeam,
        sfBrace,
        sfWall,
        sfFooting,
        sfPile
    }
}
