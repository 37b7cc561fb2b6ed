namespace IFCout_AS.HelperClasses
{
    /// <summary>
    /// One named property value of EllaVioGV.PropertyList. SetProperties_Acad copies the checked
    /// ones into a part.
    /// </summary>
    public class Topic
    {
        public string Name { get; set; } = "";
        public string Value { get; set; } = "";
        public bool IsChecked { get; set; }
    }
}
