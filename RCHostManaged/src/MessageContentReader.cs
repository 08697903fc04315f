using System;
using System.Text;

namespace RCHostManaged
{
    /// <summary>
    /// Reads forward from the start of the message content, and each successful read moves the
    /// position.
    /// </summary>
    public class MessageContentReader
    {
        public MessageContentReader(Message Message)
        {
            _Message = Message;
            _ContentPosition = 0;
        }

        public bool ReadInt(ref int Int)
        {
            // Make sure we can read 4 bytes here.
            if ((_ContentPosition + 4) > _Message.Size)
            {
                // The position is not moved when fewer than 4 bytes remain.
                return false;
            }

            // Read 4 bytes.
            Int = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(_Message.Content, _ContentPosition));
            _ContentPosition += 4;
            return true;
        }

        public bool ReadBinaryBlob(ref byte[] Bytes)
        {
            // First read the length of the blob
            int Length = 0;
            if (!ReadInt(ref Length))
            {
                return false;
            }

            // Make sure our message contains it all
            if ((_ContentPosition + Length) > _Message.Size)
            {
                // By this point the position has already passed the 4-byte length.
                return false;
            }

            // Reserve the return space
            if (Length > 0)
            {
                // A zero length leaves Bytes as the caller passed it.
                Bytes = new byte[Length];
                Buffer.BlockCopy(_Message.Content, _ContentPosition, Bytes, 0, Length);
            }

            // Update our position
            _ContentPosition += Length;
            return true;
        }

        public bool ReadString(ref string String)
        {
            // First read the length of the string
            int Length = 0;
            String = null;
            if (!ReadInt(ref Length))
            {
                return false;
            }
            if (Length == 0)
            {
                String = string.Empty;
                return true;
            }
            else if (Length < 0)
            {
                // A negative length fails, with the position already past the length field.
                String = null; // null string
                return false;
            }

            // Extra validation here
            if ((_ContentPosition + Length) > _Message.Size)
            {
                String = null;
                return false;
            }
            
            // Now read a string using the length, which counts the zero terminator at its end
            String = Encoding.ASCII.GetString(_Message.Content, _ContentPosition, Length - 1);
            _ContentPosition += Length;
            return true;
        }

        private Message _Message;
        private int _ContentPosition;
    }
}
