namespace EllaVio.HelperClasses
{
    /// <summary>
    /// Section shape kinds are numbered from 0 in declaration order. Inserting or reordering a
    /// member shifts every later value and changes the meaning of any stored or compared integers.
    /// </summary>
    public enum StructuralSectionShape
    {
        /// <summary>
        /// Invalid is 0, so an unassigned field of this type reads as Invalid rather than
        /// NotDefined (1).
        /// </summary>
        Invalid,
        NotDefined,
        RectangleParameterized,
        PipeStandard,
        IParallelFlange,
        ISlopedFlange,
        IWideFlange,
        CParallelFlange,
        CSlopedFlange,
        LAngle,
        RectangularBar,
        RoundBar,
        RectangleHSS,
        RoundHSS,
        IWelded,
        ISplitParallelFlange,
        ISplitSlopedFlange,
        StructuralTees,
        CProfile,
        CProfileWithLips,
        CProfileWithFold,
        LProfile,
        LProfileWithLips,
        ZProfile,
        ZProfileWithLips,
        SigmaProfile,
        SigmaProfileWithLips,
        SigmaProfileWithFold,
        UserDefined,
        ConcreteRectangle,
        ConcreteRectangleCut,
        ConcreteT,
        ConcreteCross,
        ConcreteRound
        
    }
}
