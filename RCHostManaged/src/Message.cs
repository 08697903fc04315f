/*
 * Frames typed binary messages over a socket. MessageType holds a four-character ASCII tag in two
 * forms, as text and as a 32-bit integer, with the first character in the high byte. Message pairs
 * a type with an optional byte payload. Send writes the type and the payload length as big-endian
 * 32-bit integers, followed by the raw bytes. Receive reads the same layout back, so one side can
 * rebuild what the other sent. A null payload and an empty one both go out with length 0 and come
 * back as null.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace RCHostManaged
{
    /// <summary>
    /// Message tag kept both as text and as an integer, built together from the same four bytes.
    /// Each constructor ends in one of the two Construct overloads.
    /// </summary>
    public class MessageType
    {
        private int _IntValue;
        private string _StringValue;

        public MessageType(int Int)
        {
            Construct(Int);
            return;
        }

        /// <summary>
        /// Joins the four characters in order, so C1 ends up in the high byte of IntValue.
        /// </summary>
        public MessageType(char C1, char C2, char C3, char C4)
        {
            Construct(C1.ToString() + C2.ToString() + C3.ToString() + C4.ToString());
            return;
        }

        public MessageType(string Type)
        {
            Construct(Type);
            return;
        }

        /// <summary>
        /// Null and every length other than 4 are rejected with the same message. ASCII encodes one
        /// byte per character, so Bytes has four entries. For example, "ABCD" gives 0x41 0x42 0x43
        /// 0x44, which combine to 0x41424344.
        /// </summary>
        private void Construct(string Type)
        {
            if( Type == null )
            {
                throw new ArgumentException("Type of message has to be of 4 characters!");
            }

            if( Type.Length != 4 )
            {
                throw new ArgumentException("Type of message has to be of 4 characters!");
            }

            byte[] Bytes = System.Text.ASCIIEncoding.ASCII.GetBytes(Type);

            _IntValue = Bytes[0] << 24
                      | Bytes[1] << 16
                      | Bytes[2] <<  8
                      | Bytes[3];
            _StringValue = Type;
        }

        /// <summary>
        /// Splits Value high byte first, so 0x41424344 becomes the text "ABCD". ConvertAll turns
        /// the sbyte values back into bytes before the ASCII decode.
        /// </summary>
        private void Construct(int Value)
        {
            sbyte[] Bytes = new sbyte[4];
            Bytes[0] = (sbyte)((Value >> 24) & 0xFF);
            Bytes[1] = (sbyte)((Value >> 16) & 0xFF);
            Bytes[2] = (sbyte)((Value >>  8) & 0xFF);
            Bytes[3] = (sbyte)((Value >>  0) & 0xFF);

            _StringValue = System.Text.ASCIIEncoding.ASCII.GetString(System.Array.ConvertAll(Bytes, delegate (sbyte Val) { return (byte)Val; }));
            _IntValue = Value;
        }

        public override string ToString()
        {
            return _StringValue;
        }

        /// <summary>
        /// Matching is by exact runtime type. Another MessageType or a boxed int compares IntValue,
        /// and a string compares the four-character text. Anything else, subclasses included, is
        /// unequal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if( obj == null )
            {
                return false;
            }

            if( obj.GetType() == typeof(MessageType) )
            {
                MessageType Message = (MessageType)obj;
                return Message.IntValue == this.IntValue;
            }
            else if( obj.GetType() == typeof(String) )
            {
                return this.StringValue == (string)obj;
            }
            else if( obj.GetType() == typeof(int) )
            {
                return this.IntValue == (int)obj;
            }
            
            return false;
        }

        /// <summary>
        /// Uses the integer form, so two MessageType objects that compare equal also hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return _IntValue;
        }

        public int IntValue
        {
            get { return _IntValue; }
        }

        public string StringValue
        {
            get { return _StringValue; }
        }
    }

    /// <summary>
    /// Typed payload. The constructors that take a content array store that array reference itself.
    /// </summary>
    public class Message
    {
        private MessageType _Type;
        private byte[] _Content;

        public Message()
        {
            // The default type is the text "0000", whose integer form is 0x30303030.
            _Type = new MessageType("0000");
            _Content = null;
            return;
        }

        public Message(MessageType Type)
        {
            _Type = Type;
            _Content = null;
            return;
        }

        public Message(MessageType Type, byte[] Content)
        {
            _Type = Type;
            _Content = Content;
            return;
        }

        /// <summary>
        /// Blocks on the socket until a whole frame has been read. Read failures surface as
        /// exceptions from this constructor.
        /// </summary>
        public Message(Socket Socket)
        {
            Receive(Socket);
            return;
        }

        public Message(MessageType Type, MessageContentWriter MessageContentWriter)
        {
            _Type = Type;
            _Content = MessageContentWriter.Content;
            return;
        }

        public void Receive(Socket Socket)
        {
            // Locking on the socket object stops two Receive calls on the same socket from
            // interleaving their reads of one frame.
            lock( Socket )
            {
                // With ownsSocket false, closing this stream leaves the socket open for the next
                // message.
                using( NetworkStream Stream = new NetworkStream(Socket, false) )
                {
                    using( BinaryReader Reader = new BinaryReader(Stream) )
                    {
                        int Size = 0;
                        byte[] Bytes = Reader.ReadBytes(4);

                        // ReadBytes returns fewer than four bytes only when the stream has ended,
                        // and that is treated as a broken connection.
                        if( Bytes != null && Bytes.Length < 4 )
                        {
                            throw new IOException();
                        }

                        // On a little-endian host, the wire bytes 41 42 43 44 read as 0x44434241.
                        // NetworkToHostOrder swaps them to 0x41424344, which is the type "ABCD".
                        _Type = TypeFromInt(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(Bytes, 0)));

                        Bytes = Reader.ReadBytes(4);

                        if( Bytes != null && Bytes.Length < 4 )
                        {
                            throw new IOException();
                        }

                        Size = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(Bytes, 0));

                        // A length of zero or a negative length leaves Content null.
                        if( Size > 0 )
                        {
                            _Content = ReadContent(Reader, Size);
                        }
                        else
                        {
                            _Content = null;
                        }

                        Reader.Close();
                        Stream.Close();
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Returns false instead of throwing when any step fails, so callers must check the result.
        /// A failed send may have written only part of the frame.
        /// </summary>
        public bool Send(Socket Socket)
        {
            try
            {
                NetworkStream Stream = new NetworkStream(Socket, false);
                BinaryWriter Writer = new BinaryWriter(Stream);

                Writer.Write(IPAddress.HostToNetworkOrder(_Type.IntValue));
                // Size is the payload length, or 0 when Content is null, so the header matches the
                // bytes that follow it.
                Writer.Write(IPAddress.HostToNetworkOrder(Size));
                if( _Content != null )
                {
                    Writer.Write(_Content);
                }

                // Closing the writer flushes it and closes the stream, but the socket stays open
                // because the stream does not own it.
                Writer.Close();
                Stream.Close();

                return true;
            }
            catch( Exception )
            {
                return false;
            }
        }

        public int Size
        {
            get { if( _Content == null ) { return 0; } else { return _Content.Length; } }
        }

        public MessageType Type
        {
            get { return _Type; }
        }

        public byte[] Content
        {
            get { return _Content; }
        }

        /// <summary>
        /// False only for a tag of four zero bytes, such as a received type field that is all
        /// zeros.
        /// </summary>
        public bool Valid
        {
            get { return _Type.IntValue != 0; }
        }

        private MessageType TypeFromInt(int Int)
        {
            return new MessageType(Int);
        }

        /// <summary>
        /// Reads exactly Size bytes in chunks of at most 64 KiB, so a large declared size does not
        /// allocate a huge buffer up front. For example, Size 100000 uses a 65536-byte chunk and
        /// takes at least two reads, 65536 bytes and then 34464. A read that returns 0 means the
        /// stream ended early and raises IOException.
        /// </summary>
        private static byte[] ReadContent(BinaryReader Reader, int Size)
        {
            using( MemoryStream Buffer = new MemoryStream() )
            {
                byte[] Chunk = new byte[Math.Min(Size, 65536)];
                int Remaining = Size;

                while( Remaining > 0 )
                {
                    int Read = Reader.Read(Chunk, 0, Math.Min(Remaining, Chunk.Length));

                    if( Read <= 0 )
                    {
                        throw new IOException();
                    }

                    Buffer.Write(Chunk, 0, Read);
                    Remaining -= Read;
                }

                return Buffer.ToArray();
            }
        }
    }
}
