/*
 * Holds an ID and two file-name strings, with no behavior.
 */
namespace EllaVio.HelperClasses
{
    public class ProtocolData
    {
        public string ID { get; set; }
        public string AcadFile { get; set; }
        public string RevitFile { get; set; }
    }
}
