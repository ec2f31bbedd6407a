// Stands in for the M2Mqtt client library: a replacement written for this project that speaks
// MQTT 3.1.1 over plain TCP and has only the members this program calls.
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    /// <summary>An application message received from the broker (an incoming PUBLISH).</summary>
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(string topic, byte[] message, bool dupFlag, byte qosLevel, bool retain)
        {
            Topic = topic;
            Message = message;
            DupFlag = dupFlag;
            QosLevel = qosLevel;
            Retain = retain;
        }

        public string Topic { get; }
        public byte[] Message { get; }
        public bool DupFlag { get; }
        public byte QosLevel { get; }
        public bool Retain { get; }
    }
}
