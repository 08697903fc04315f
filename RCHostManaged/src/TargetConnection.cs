/*
 * Opens a TCP connection to a Target and runs a greeting exchange as part of construction. After
 * that it sends and receives Message objects over the socket. ConnectionStateChanged subscribers
 * are told when the connection is closed, when a send fails, or when a receive throws IOException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace RCHostManaged
{
    public delegate void ConnectionStateChanged();

    public class TargetConnection
    {
        /// <summary>
        /// Connect's result is discarded, so a failed connection shows only as Connected being
        /// false. A FAIL reply from the target reaches the caller of this constructor as an
        /// InvalidOperationException.
        /// </summary>
        public TargetConnection(Target Target, string Identifier)
        {
            _Identifier = Identifier;
            _Target = Target;
            
            // Go ahead and connect here
            Connect();
        }

        public void Close()
        {
            // Close acts only on a connected socket, so a second Close, or a Close after a failed
            // connect, does nothing and raises no event.
            if (_Socket != null && _Socket.Connected)
            {
                _Socket.Close();
                if (ConnectionStateChanged != null)
                {
                    ConnectionStateChanged();
                }
            }
        }

        public bool Send(Message Msg)
        {
            bool Sent = Msg.Send(_Socket);
            // A false result from Message.Send is treated as a lost connection and reported to
            // listeners, and the caller still gets false.
            if (!Sent)
            {
                if (ConnectionStateChanged != null)
                {
                    ConnectionStateChanged();
                }
            }
            return Sent;
        }

        public Message Receive()
        {
            try
            {
                // Only an IOException becomes a null result plus a state-change notification.
                // Other exceptions reach the caller.
                return new Message(_Socket);
            }
            catch (System.IO.IOException)
            {
                if (ConnectionStateChanged != null)
                {
                    ConnectionStateChanged();
                }
                return null;
            }
        }

        private bool Connect()
        {
            // Use dns to fetch all the machines IP addresses 
            // This makes sure we can connect to names like he machine's internet name, which doesn't work on raw winsock connecting
            IPAddress[] IPAddresses = null;
            try
            {
                // A lookup failure is ignored. IPAddresses stays null, so the connect below falls
                // back to the raw hostname.
                IPAddresses = Dns.GetHostAddresses(_Target.Hostname);
            }
            catch (Exception)
            {
            }

            // Try to connect
            try
            {
                // InterNetwork limits the socket to IPv4. NoDelay turns off Nagle batching, so
                // small messages are sent at once.
                _Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                _Socket.NoDelay = true;
                if (IPAddresses != null && IPAddresses.Length > 0)
                {
                    // Connect using IP addresses (pre-fetched using dns)
                    _Socket.Connect(IPAddresses, _Target.Port);
                }
                else
                {
                    // Connect directly to the target
                    _Socket.Connect(_Target.Hostname, _Target.Port);
                }
            }
            catch (SocketException)
            {
                // Only SocketException is handled here: the socket is closed and false is
                // returned.
                _Socket?.Close();
                return false;
            }

            // Now do a little handshake here.
            Message HandshakeMessage = new Message(_Socket);
            // The first message is read before anything is sent. If it is HELO, the identifier
            // goes back in a CONN message and the answer is checked. Any other first message skips
            // the exchange.
            if (HandshakeMessage.Type.Equals("HELO"))
            {
                // Now send a matching helo back!
                MessageContentWriter ConnMsgWriter = new MessageContentWriter();
                ConnMsgWriter.Write(_Identifier);
                Message ConnMsg = new Message(new MessageType("CONN"), ConnMsgWriter.Content);
                ConnMsg.Send(_Socket);

                // Verify that we can connect
                Message AcceptedMsg = new Message(_Socket);
                // Any answer other than FAIL counts as accepted.
                if (AcceptedMsg.Type.Equals("FAIL"))
                {
                    _Socket.Close();
                    throw new InvalidOperationException("Got fail message from target!");
                }
            }

            // Notify listeners of the state change
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged();
            }
            return true;
        }

        public Target Target
        {
            get
            {
                return _Target;
            }
        }

        public string Identifier
        {
            get
            {
                return _Identifier;
            }
        }

        public EndPoint RemoteEndPoint
        {
            get
            {
                return _Socket.RemoteEndPoint;
            }
        }

        public bool Connected
        {
            get
            {
                return _Socket != null && _Socket.Connected;
            }
        }

        public event ConnectionStateChanged ConnectionStateChanged;

        private string _Identifier;
        private Target _Target;
        private Socket _Socket;
    }
}
