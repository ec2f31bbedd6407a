// Stands in for the M2Mqtt client library: a replacement written for this project that speaks
// MQTT 3.1.1 over plain TCP and has only the members this program calls (see src/common/ByMqttClient.cs).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);

    public delegate void ConnectionClosedEventHandler(object sender, EventArgs e);

    /// <summary>
    /// A minimal MQTT 3.1.1 client: CONNECT, SUBSCRIBE, receiving PUBLISH at QoS 0/1/2, keep-alive pings
    /// and DISCONNECT. Events are raised on a background reader thread (ConnectionClosed may also be
    /// raised on the thread that calls Disconnect or on the keep-alive timer).
    /// </summary>
    public class MqttClient
    {
        private const ushort KeepAliveSeconds = 60;
        private const int TimeoutMs = 10000;

        // Control packet types (upper nibble of the first byte of the fixed header).
        private const byte CONNECT = 1, CONNACK = 2, PUBLISH = 3, PUBACK = 4, PUBREC = 5, PUBREL = 6,
            PUBCOMP = 7, SUBSCRIBE = 8, SUBACK = 9, PINGREQ = 12, PINGRESP = 13, DISCONNECT = 14;

        private readonly string _host;
        private readonly int _port;
        private readonly object _stateLock = new object();
        private readonly object _writeLock = new object();
        private readonly Dictionary<ushort, TaskCompletionSource<byte[]>> _pendingAcks =
            new Dictionary<ushort, TaskCompletionSource<byte[]>>();
        private readonly HashSet<ushort> _qos2Received = new HashSet<ushort>(); // reader thread only
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private TcpClient _tcp;
        private NetworkStream _stream;
        private Timer _keepAliveTimer;
        private volatile bool _connected;
        private long _lastSentMs, _lastReceivedMs;
        private int _nextPacketId;

        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;
        public event ConnectionClosedEventHandler ConnectionClosed;

        public MqttClient(string brokerHostName, int brokerPort, bool secure, X509Certificate caCert,
            X509Certificate clientCert, MqttSslProtocols sslProtocol)
        {
            // Unlike M2Mqtt, which connects over TLS when secure is true, this stub throws for any
            // secure or TLS setting.
            if (secure || sslProtocol != MqttSslProtocols.None)
                throw new NotSupportedException("This M2Mqtt replacement supports plain TCP only (no TLS).");
            _host = brokerHostName ?? throw new ArgumentNullException(nameof(brokerHostName));
            _port = brokerPort;
        }

        public bool IsConnected => _connected;

        /// <summary>Opens the TCP connection and sends CONNECT (clean session); returns the CONNACK return
        /// code (0 = accepted). Throws if the socket fails or no CONNACK arrives in time.</summary>
        public byte Connect(string clientId, string username, string password)
        {
            if (_connected) throw new InvalidOperationException("Already connected.");
            var tcp = new TcpClient { NoDelay = true };
            try
            {
                // M2Mqtt wraps a failed connection attempt in MqttConnectionException; here the
                // socket, timeout or IO exception itself comes out.
                WaitOrThrow(tcp.ConnectAsync(_host, _port), "TCP connection to " + _host + ":" + _port);
                NetworkStream stream = tcp.GetStream();
                stream.WriteTimeout = TimeoutMs;

                var body = new List<byte>();
                AddString(body, "MQTT");
                body.Add(4); // protocol level: 3.1.1
                byte flags = 0x02; // clean session
                if (username != null) flags |= (byte)(password != null ? 0xC0 : 0x80); // no password without user name
                body.Add(flags);
                body.Add(KeepAliveSeconds >> 8);
                body.Add(KeepAliveSeconds & 0xFF);
                AddString(body, clientId ?? "");
                if (username != null) AddString(body, username);
                if (username != null && password != null) AddString(body, password);
                byte[] packet = BuildPacket(CONNECT << 4, body);
                stream.Write(packet, 0, packet.Length);

                stream.ReadTimeout = TimeoutMs; // the broker's first packet must be the CONNACK
                byte[] ack = ReadPacket(stream, out byte header);
                if (ack == null || header >> 4 != CONNACK || ack.Length != 2)
                    throw new IOException("The broker did not answer CONNECT with a CONNACK.");
                stream.ReadTimeout = Timeout.Infinite;
                if (ack[1] != 0)
                {
                    tcp.Close(); // refused: the broker closes the connection too
                    return ack[1];
                }

                _qos2Received.Clear();
                _lastSentMs = _lastReceivedMs = _clock.ElapsedMilliseconds;
                int periodMs = KeepAliveSeconds * 1000 / 4;
                lock (_stateLock)
                {
                    _tcp = tcp;
                    _stream = stream;
                    _connected = true;
                    _keepAliveTimer = new Timer(_ => KeepAlive(tcp), null, periodMs, periodMs);
                }
                new Thread(() => ReadLoop(tcp, stream)) { IsBackground = true, Name = "M2Mqtt reader" }.Start();
                return 0;
            }
            catch
            {
                tcp.Close();
                throw;
            }
        }

        /// <summary>Sends SUBSCRIBE and waits for the SUBACK; returns the packet id.</summary>
        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            if (topics == null || qosLevels == null || topics.Length == 0 || topics.Length != qosLevels.Length)
                throw new ArgumentException("Give at least one topic, and one QoS level per topic.");
            ushort id = NextPacketId();
            var body = new List<byte> { (byte)(id >> 8), (byte)id };
            for (int i = 0; i < topics.Length; i++)
            {
                AddString(body, topics[i]);
                body.Add(qosLevels[i]);
            }

            // M2Mqtt's Subscribe returns the message id without waiting for the broker. This stub
            // blocks until the SUBACK arrives, and throws if it does not come within TimeoutMs or
            // the connection closes first.
            var suback = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_pendingAcks) _pendingAcks[id] = suback;
            try
            {
                TcpClient tcp;
                NetworkStream stream;
                lock (_stateLock)
                {
                    if (!_connected) throw new InvalidOperationException("Not connected.");
                    tcp = _tcp;
                    stream = _stream;
                }
                Write(tcp, stream, BuildPacket(SUBSCRIBE << 4 | 0x02, body));
                WaitOrThrow(suback.Task, "SUBACK");
                return id;
            }
            finally
            {
                lock (_pendingAcks) _pendingAcks.Remove(id);
            }
        }

        /// <summary>Sends DISCONNECT and closes the connection (raises ConnectionClosed).</summary>
        public void Disconnect()
        {
            TcpClient tcp;
            NetworkStream stream;
            lock (_stateLock)
            {
                if (!_connected) return;
                tcp = _tcp;
                stream = _stream;
            }
            try { Write(tcp, stream, new byte[] { DISCONNECT << 4, 0 }); }
            catch (Exception) { /* the connection is going away anyway */ }
            Close(tcp);
        }

        private void ReadLoop(TcpClient tcp, NetworkStream stream)
        {
            try
            {
                byte[] body;
                while ((body = ReadPacket(stream, out byte header)) != null)
                {
                    Interlocked.Exchange(ref _lastReceivedMs, _clock.ElapsedMilliseconds);
                    Handle(tcp, stream, header, body);
                }
            }
            catch (Exception) { /* socket closed or failed, or a malformed packet: the connection is over */ }
            finally { Close(tcp); }
        }

        private void Handle(TcpClient tcp, NetworkStream stream, byte header, byte[] body)
        {
            switch (header >> 4)
            {
                case PUBLISH:
                    int qos = (header >> 1) & 3;
                    if (qos == 3) throw new IOException("Malformed PUBLISH (QoS 3).");
                    int topicLength = body[0] << 8 | body[1];
                    string topic = Encoding.UTF8.GetString(body, 2, topicLength);
                    int pos = 2 + topicLength;
                    ushort id = 0;
                    if (qos > 0)
                    {
                        id = (ushort)(body[pos] << 8 | body[pos + 1]);
                        pos += 2;
                    }
                    var payload = new byte[body.Length - pos];
                    Buffer.BlockCopy(body, pos, payload, 0, payload.Length);
                    // QoS 2: deliver on the first PUBLISH with this id; resends before its PUBREL are duplicates.
                    if (qos != 2 || _qos2Received.Add(id))
                        Deliver(new MqttMsgPublishEventArgs(topic, payload, (header & 0x08) != 0, (byte)qos, (header & 0x01) != 0));
                    if (qos == 1) Write(tcp, stream, Ack(PUBACK << 4, id));
                    if (qos == 2) Write(tcp, stream, Ack(PUBREC << 4, id));
                    break;
                case PUBREL:
                    ushort relId = (ushort)(body[0] << 8 | body[1]);
                    _qos2Received.Remove(relId);
                    Write(tcp, stream, Ack(PUBCOMP << 4, relId));
                    break;
                case SUBACK:
                    ushort subId = (ushort)(body[0] << 8 | body[1]);
                    lock (_pendingAcks)
                        if (_pendingAcks.TryGetValue(subId, out var waiter)) waiter.TrySetResult(body);
                    break;
                // PINGRESP only refreshes _lastReceivedMs (done by the caller). This client never publishes,
                // so PUBACK, PUBREC and PUBCOMP are not expected; anything else is ignored.
            }
        }

        private void Deliver(MqttMsgPublishEventArgs e)
        {
            try { MqttMsgPublishReceived?.Invoke(this, e); }
            catch (Exception) { /* a failing handler must not break the connection */ }
        }

        // Timer tick (every quarter keep-alive period): PINGREQ when idle for half a period; give up on a
        // broker that has sent nothing (not even PINGRESP) for 1.5 periods.
        private void KeepAlive(TcpClient tcp)
        {
            long now = _clock.ElapsedMilliseconds, half = KeepAliveSeconds * 500L;
            long sinceReceived = now - Interlocked.Read(ref _lastReceivedMs);
            if (sinceReceived > 3 * half)
            {
                Close(tcp);
                return;
            }
            if (sinceReceived < half && now - Interlocked.Read(ref _lastSentMs) < half) return;
            NetworkStream stream;
            lock (_stateLock)
            {
                if (!_connected || _tcp != tcp) return;
                stream = _stream;
            }
            try { Write(tcp, stream, new byte[] { PINGREQ << 4, 0 }); }
            catch (Exception) { /* Write has already closed the connection */ }
        }

        private void Write(TcpClient tcp, NetworkStream stream, byte[] packet)
        {
            try
            {
                lock (_writeLock) stream.Write(packet, 0, packet.Length);
                Interlocked.Exchange(ref _lastSentMs, _clock.ElapsedMilliseconds);
            }
            catch (Exception)
            {
                Close(tcp);
                throw;
            }
        }

        // Ends the connection `tcp` once: later calls (from any thread) for it are no-ops.
        private void Close(TcpClient tcp)
        {
            lock (_stateLock)
            {
                if (!_connected || _tcp != tcp) return;
                _connected = false;
                _keepAliveTimer?.Dispose();
                _keepAliveTimer = null;
            }
            tcp.Close();
            lock (_pendingAcks)
                foreach (var waiter in _pendingAcks.Values)
                    waiter.TrySetException(new IOException("The connection to the broker was closed."));
            try { ConnectionClosed?.Invoke(this, EventArgs.Empty); }
            catch (Exception) { /* must not crash the reader or timer thread */ }
        }

        private ushort NextPacketId()
        {
            int id;
            do id = Interlocked.Increment(ref _nextPacketId) & 0xFFFF; while (id == 0);
            return (ushort)id;
        }

        private static void WaitOrThrow(Task task, string what)
        {
            if (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(TimeoutMs))
                throw new TimeoutException(what + " did not complete within " + TimeoutMs + " ms.");
            task.GetAwaiter().GetResult(); // rethrows the task's own exception, if any
        }

        // Reads one control packet and returns its body (variable header + payload); null at a clean end of stream.
        private static byte[] ReadPacket(Stream stream, out byte header)
        {
            int first = stream.ReadByte();
            header = (byte)first;
            if (first < 0) return null;
            int length = 0;
            for (int shift = 0; ; shift += 7)
            {
                if (shift > 21) throw new IOException("Malformed remaining length.");
                int b = stream.ReadByte();
                if (b < 0) throw new EndOfStreamException();
                length |= (b & 0x7F) << shift;
                if ((b & 0x80) == 0) break;
            }
            var body = new byte[length];
            for (int read = 0, n; read < length; read += n)
                if ((n = stream.Read(body, read, length - read)) == 0) throw new EndOfStreamException();
            return body;
        }

        private static byte[] BuildPacket(int header, List<byte> body)
        {
            var packet = new List<byte>(body.Count + 5) { (byte)header };
            int length = body.Count;
            do
            {
                var b = (byte)(length % 128);
                length /= 128;
                packet.Add(length > 0 ? (byte)(b | 0x80) : b);
            } while (length > 0);
            packet.AddRange(body);
            return packet.ToArray();
        }

        private static byte[] Ack(int header, ushort id) => new[] { (byte)header, (byte)2, (byte)(id >> 8), (byte)id };

        private static void AddString(List<byte> to, string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            if (bytes.Length > 0xFFFF) throw new ArgumentException("String too long for MQTT.");
            to.Add((byte)(bytes.Length >> 8));
            to.Add((byte)bytes.Length);
            to.AddRange(bytes);
        }
    }
}
