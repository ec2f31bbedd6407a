// Stands in for the M2Mqtt client library: a replacement written for this project that speaks
// MQTT 3.1.1 over plain TCP and has only the members this program calls.
namespace uPLibrary.Networking.M2Mqtt
{
    /// <summary>TLS protocol choice; this replacement only supports <see cref="None"/> (no TLS).</summary>
    public enum MqttSslProtocols
    {
        None,
        TLSv1_0,
        TLSv1_1,
        TLSv1_2
    }
}
