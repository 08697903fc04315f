// Stand-in for the engine on a remote device: answers the target connection's framing on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RemoteTarget
{
    static class Program
    {
        // Each frame is a 4-byte type, a 4-byte big-endian size and the content.
        static void WriteFrame(Stream stream, string type, byte[] content)
        {
            byte[] size = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(content.Length));
            stream.Write(Encoding.ASCII.GetBytes(type), 0, 4);
            stream.Write(size, 0, 4);
            stream.Write(content, 0, content.Length);
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] bytes = new byte[count];
            for (int read = 0; read < count; )
            {
                int got = stream.Read(bytes, read, count - read);
                if (got <= 0)
                    return null;
                read += got;
            }
            return bytes;
        }

        static bool ReadFrame(Stream stream, out string type, out byte[] content)
        {
            content = null;
            byte[] header = ReadExactly(stream, 8);
            type = header == null ? null : Encoding.ASCII.GetString(header, 0, 4);
            if (header == null)
                return false;
            content = ReadExactly(stream, IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 4)));
            return content != null;
        }

        // The identifier is a 4-byte big-endian length, then that many bytes ending in a zero byte.
        static string ReadIdentifier(byte[] content)
        {
            if (content.Length < 4)
                return string.Empty;
            int length = Math.Min(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(content, 0)), content.Length - 4);
            return length <= 0 ? string.Empty : Encoding.ASCII.GetString(content, 4, length).TrimEnd('\0');
        }

        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 4223;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Remote target listening on 127.0.0.1:" + port);
            while (true)
            {
                try
                {
                    Serve(listener.AcceptTcpClient());
                }
                catch (IOException)
                {
                    // The editor went away mid-message; wait for the next one.
                }
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                string type;
                byte[] content;
                WriteFrame(stream, "HELO", new byte[0]);
                if (!ReadFrame(stream, out type, out content) || type != "CONN")
                    return;
                string identifier = ReadIdentifier(content);
                Console.WriteLine("CONN from '" + identifier + "'");
                WriteFrame(stream, identifier.Length == 0 ? "FAIL" : "ACPT", new byte[0]);
                if (identifier.Length == 0)
                    return; // a refused connection is closed
                while (ReadFrame(stream, out type, out content))
                {
                    Console.WriteLine("echo " + type + " (" + content.Length + " bytes)");
                    WriteFrame(stream, type, content);
                }
            }
        }
    }
}
