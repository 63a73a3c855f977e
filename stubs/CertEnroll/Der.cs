// Stand-in for the CertEnroll COM library (CERTENROLLLib): the DER encoding the stand-in's
// certificates are written in (Mono has no CertificateRequest to do it).
using System;
using System.Collections.Generic;
using System.Linq;

namespace CERTENROLLLib
{
    /// <summary>
    /// Writes the few ASN.1 DER values an X.509 certificate is made of.
    /// </summary>
    internal static class Der
    {
        public static byte[] Sequence(params byte[][] items)
        {
            return Value(0x30, items.SelectMany(i => i).ToArray());
        }

        public static byte[] Integer(byte[] bigEndianUnsigned)
        {
            int start = 0;
            while (start < bigEndianUnsigned.Length - 1 && bigEndianUnsigned[start] == 0)
            {
                start++;
            }

            byte[] content = bigEndianUnsigned.Skip(start).ToArray();
            if ((content[0] & 0x80) != 0)
            {
                content = new byte[] { 0 }.Concat(content).ToArray();
            }

            return Value(0x02, content);
        }

        /// <summary>
        /// A value of zero or more.
        /// </summary>
        public static byte[] Integer(long value)
        {
            return Integer(BitConverter.GetBytes(value).Reverse().ToArray());
        }

        public static byte[] Null()
        {
            return new byte[] { 0x05, 0x00 };
        }

        public static byte[] BitString(byte[] content)
        {
            return Value(0x03, new byte[] { 0 }.Concat(content).ToArray());
        }

        public static byte[] ObjectIdentifier(string oid)
        {
            int[] parts = oid.Split('.').Select(int.Parse).ToArray();
            var content = new List<byte> { (byte)(parts[0] * 40 + parts[1]) };
            foreach (int part in parts.Skip(2))
            {
                var group = new Stack<byte>();
                int rest = part;
                group.Push((byte)(rest & 0x7F));
                while ((rest >>= 7) > 0)
                {
                    group.Push((byte)(0x80 | (rest & 0x7F)));
                }

                content.AddRange(group);
            }

            return Value(0x06, content.ToArray());
        }

        /// <summary>
        /// UTCTime up to 2049, GeneralizedTime from 2050 on, as X.509 asks.
        /// </summary>
        public static byte[] Time(DateTime value)
        {
            DateTime utc = value.ToUniversalTime();
            return utc.Year < 2050
                ? Value(0x17, System.Text.Encoding.ASCII.GetBytes(utc.ToString("yyMMddHHmmss") + "Z"))
                : Value(0x18, System.Text.Encoding.ASCII.GetBytes(utc.ToString("yyyyMMddHHmmss") + "Z"));
        }

        public static byte[] ContextExplicit(int tag, byte[] content)
        {
            return Value((byte)(0xA0 | tag), content);
        }

        private static byte[] Value(byte tag, byte[] content)
        {
            var result = new List<byte> { tag };
            if (content.Length < 0x80)
            {
                result.Add((byte)content.Length);
            }
            else
            {
                byte[] length = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(b => b == 0).ToArray();
                result.Add((byte)(0x80 | length.Length));
                result.AddRange(length);
            }

            result.AddRange(content);
            return result.ToArray();
        }
    }
}
