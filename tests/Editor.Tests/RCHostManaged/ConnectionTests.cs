/*
 * Tests remote connection messaging over real loopback TCP sockets. Messages carry a
 * four-character type and a content buffer that a writer builds and a reader parses, and a peer
 * that closes early surfaces as an IOException. Target connections run against the remote target
 * program, started in this process on a background thread. They cover the handshake, an echo round
 * trip, closing, refusal of an empty identifier, and a port with no listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using RCHostManaged;
using Xunit;

namespace Editor.Tests.RCHostManagedTests
{
    public class FramingTests
    {
        /// <summary>
        /// Binds a listener to port 0 so the system picks a free loopback port, then connects to it
        /// and accepts the other end. Stopping the listener afterwards leaves both connected
        /// sockets open.
        /// </summary>
        static void SocketPair(out Socket a, out Socket b)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            a = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            a.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            b = listener.AcceptSocket();
            listener.Stop();
        }

        [Fact]
        public void MessageGoesOverASocketAndIsReadBack()
        {
            SocketPair(out Socket a, out Socket b);
            var writer = new MessageContentWriter();
            writer.Write(42);
            writer.Write("abc");
            writer.Write(new byte[0]);
            Assert.True(new Message(new MessageType("TEST"), writer).Send(a));

            var received = new Message(b);
            Assert.Equal("TEST", received.Type.ToString());
            // The content is big-endian: 42 as four bytes, then the string as a length of 4
            // followed by the three letters and a terminating zero. The empty byte array adds
            // nothing to these 12 bytes.
            Assert.Equal(new byte[] { 0, 0, 0, 42, 0, 0, 0, 4, 0x61, 0x62, 0x63, 0 }, received.Content);
            var reader = new MessageContentReader(received);
            int value = 0;
            string text = null;
            Assert.True(reader.ReadInt(ref value));
            Assert.True(reader.ReadString(ref text));
            Assert.Equal(42, value);
            Assert.Equal("abc", text);
            // The two reads consumed the whole content, so a further read returns false instead of
            // throwing.
            Assert.False(reader.ReadInt(ref value));
            a.Close();
            b.Close();
        }

        [Fact]
        public void ReadsPastTheContentFailAndAClosedPeerIsAnIOException()
        {
            // The length prefix claims 9 bytes but only 2 follow, so ReadString fails and sets its
            // output to null. A binary blob cut short the same way also fails.
            var reader = new MessageContentReader(new Message(new MessageType("SHRT"), new byte[] { 0, 0, 0, 9, 1, 2 }));
            string text = "x";
            Assert.False(reader.ReadString(ref text));
            Assert.Null(text);
            byte[] blob = null;
            Assert.False(new MessageContentReader(new Message(new MessageType("SHRT"), new byte[] { 0, 0, 0, 9, 1 })).ReadBinaryBlob(ref blob));
            // A message type must be exactly four characters, and converting a type to its integer
            // value and back keeps its text.
            Assert.Throws<ArgumentException>(() => new MessageType("LONGER"));
            Assert.Equal("HELO", new MessageType(new MessageType("HELO").IntValue).StringValue);

            SocketPair(out Socket a, out Socket b);
            // A peer that closes without sending anything makes the receiving Message constructor
            // throw IOException rather than return an empty message.
            a.Close();
            Assert.Throws<IOException>(() => new Message(b));
            b.Close();

            // a peer that closes before sending all the content its header announces
            SocketPair(out a, out b);
            a.Send(new byte[] { 0x54, 0x45, 0x53, 0x54, 0, 0, 0, 10, 1, 2, 3 });
            a.Close();
            Assert.Throws<IOException>(() => new Message(b));
            b.Close();
        }
    }

    public class TargetConnectionTests
    {
        /// <summary>
        /// Finds a free loopback port by binding to port 0 and releasing it at once, so the remote
        /// target can listen there.
        /// </summary>
        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Runs the remote target program's non-public Main in this process on a background thread,
        /// passing the port as its only argument. Because the thread is a background thread, it
        /// does not keep the test process alive.
        /// </summary>
        static Target StartRemoteTarget()
        {
            int port = FreePort();
            MethodInfo main = Assembly.Load("RemoteTarget").GetType("RemoteTarget.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            new Thread(() => main.Invoke(null, new object[] { new[] { port.ToString() } })) { IsBackground = true }.Start();
            return new Target("stand-in", "127.0.0.1", (ushort)port);
        }

        /// <summary>
        /// The target may not be listening yet, so this tries up to 101 times, 50 ms apart. It
        /// returns the last connection even if unconnected, so the caller's assert reports the
        /// failure.
        /// </summary>
        static TargetConnection Connect(Target target, string identifier)
        {
            for (int i = 0; ; i++)
            {
                var connection = new TargetConnection(target, identifier);
                if (connection.Connected || i == 100)
                    return connection;
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void ConnectsWithHandshakeEchoesAndCloses()
        {
            var connection = Connect(StartRemoteTarget(), "editor");
            Assert.True(connection.Connected);
            int changes = 0;
            // The handler is subscribed after connecting, so only the state change caused by Close
            // is counted.
            connection.ConnectionStateChanged += () => changes++;

            var writer = new MessageContentWriter();
            writer.Write("ping");
            Assert.True(connection.Send(new Message(new MessageType("ECHO"), writer)));
            Message reply = connection.Receive();
            Assert.Equal("ECHO", reply.Type.ToString());
            // The target echoes the message, so the type and the content come back unchanged.
            Assert.Equal(writer.Content, reply.Content);

            connection.Close();
            Assert.False(connection.Connected);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void EmptyIdentifierIsRefusedWithFail()
        {
            Target target = StartRemoteTarget();
            Connect(target, "editor").Close();
            // An empty identifier gets a fail message in the handshake, which the constructor
            // turns into an InvalidOperationException.
            var e = Assert.Throws<InvalidOperationException>(() => new TargetConnection(target, ""));
            Assert.Equal("Got fail message from target!", e.Message);
            // the refused connection is closed by the target, so the next one gets its handshake
            var next = System.Threading.Tasks.Task.Run(() => new TargetConnection(target, "my-editor").Connected);
            // The wait is capped at 3000 ms so that a hanging handshake fails the test instead of
            // blocking it.
            Assert.True(next.Wait(3000) && next.Result);
        }

        [Fact]
        public void NoListenerLeavesTheConnectionClosed()
        {
            // Nothing listens on a port that was just freed, so the constructor returns an
            // unconnected object instead of throwing.
            Assert.False(new TargetConnection(new Target("", "127.0.0.1", (ushort)FreePort()), "editor").Connected);
        }
    }
}
