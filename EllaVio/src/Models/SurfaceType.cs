namespace EllaVio.Models
{
    /// <summary>
    /// Eight surface kinds numbered 0 to 7. The default is Sphere, while None is 7.
    /// </summary>
    public enum SurfaceType
    {
        Sphere,
        Cylinder,
        Cone,
        Torus,
        Plane,
        Curve,
        HalfCylinder,
        None
    }
}
