/*
 * Plain record of two integer codes, a name, a path, a family name and a category, with no logic.
 */
namespace EllaVio.HelperClasses
{
    public class SymbolData
    {
        public int SpecType { get; set; }
        public int EID { get; set; }
        public string Name { get; set; }
        public string FullPath { get; set; }
        public string FamilyName { get; set; }
        public BuiltInCategory Category { get; set; }
    }
}
