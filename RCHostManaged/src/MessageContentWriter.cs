/*
 * Builds a message payload in memory. Integers go in as 4 big-endian bytes, strings as a length
 * prefix followed by ASCII bytes and one zero byte, and byte arrays go in unchanged. Content
 * returns a new array of everything written so far, and Size returns its byte count.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RCHostManaged
{
    public class MessageContentWriter
    {
        public MessageContentWriter()
        {
        }

        public void Write(string String)
        {
            // Null and empty strings write only a zero length, with no terminator. A string "AB"
            // writes length 3, then its two bytes and a zero byte, seven bytes in all.
            if (String == null || String == string.Empty)
            {
                Write(0);
                return;
            }
            // Convert the string to bytes.
            byte[] ByteString = Encoding.ASCII.GetBytes(String);
            // Write the length
            Write(ByteString.Length + 1); // + 1 for extra null terminator.
            // Write the binary data
            Write(ByteString);
            // Add an extra terminator at the end
            byte[] EndTerminator = new byte[1];
            Write(EndTerminator);
        }

        public void Write(int Int)
        {
            // Network order makes 1 come out as 00 00 00 01 on any host.
            Write(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(Int)));
        }

        public void Write(byte[] Bytes)
        {
            _Content.AddRange(Bytes);
        }

        public byte[] Content
        {
            get
            {
                return _Content.ToArray();
            }
        }

        public int Size
        {
            get
            {
                return _Content.Count;
            }
        }

        private List<byte> _Content = new List<byte>();
    }
}
