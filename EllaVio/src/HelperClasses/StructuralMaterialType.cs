namespace EllaVio.HelperClasses
{
    /// <summary>
    /// Eight material kinds numbered 0 to 7. A field that is never set holds Undefined (0).
    /// </summary>
    public enum StructuralMaterialType
    {
        Undefined,
        Steel,
        Concrete,
        Wood,
        Other,
        PrecastConcrete,
        Generic,
        Aluminum
        
    }
}
