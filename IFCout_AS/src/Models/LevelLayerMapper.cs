/*
 * Pairs a level's name and elevation with an AutoCAD layer name.
 */
namespace IFCout_AS.Models
{
    public class LevelLayerMapper
    {
        public string LevelName { get; set; }
        public double LevelElevation { get; set; }
        public string AcadLayer { get; set; }
    }
}
