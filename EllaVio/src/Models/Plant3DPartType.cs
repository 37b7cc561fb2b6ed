/*
 * Part kinds numbered 0 to 19 in declaration order, with Pipe as the default value. Inserting a
 * member renumbers every member after it.
 */
namespace EllaVio.Models
{
    public enum Plant3DPartType
    {
        Pipe,
        Elbow,
        BlindFlange,
        Cap,
        Coupling,
        Cross,
        Flange,
        Olet,
        Plug,
        Reducer,
        Tee,
        Valve,
        Support,
        Instrument,
        Tank,
        Heater,
        Pump,
        Vessel,
        Connector,
        Solid3d
    }
}
