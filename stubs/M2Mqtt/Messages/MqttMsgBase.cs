// Stands in for the M2Mqtt client library: a replacement written for this project that speaks
// MQTT 3.1.1 over plain TCP and has only the members this program calls.
namespace uPLibrary.Networking.M2Mqtt.Messages
{
    /// <summary>Holds the MQTT quality-of-service levels.</summary>
    public abstract class MqttMsgBase
    {
        public const byte QOS_LEVEL_AT_MOST_ONCE = 0x00;
        public const byte QOS_LEVEL_AT_LEAST_ONCE = 0x01;
        public const byte QOS_LEVEL_EXACTLY_ONCE = 0x02;
    }
}
