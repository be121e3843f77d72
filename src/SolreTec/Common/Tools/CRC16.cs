/*
 * Computes a CRC-16 of a string's UTF-8 bytes, starting from 0 and processing each byte's low bit
 * first; an empty string yields 0.
 */
using System.Text;

namespace SolreTec.Common.Tools
{
    public static class CRC16
    {
        public static ushort ComputeChecksum(string text)
        {
            ushort crc = 0;
            foreach (var b in Encoding.UTF8.GetBytes(text))
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    // Shifts right once per bit, XORing in 0xA001 when the bit shifted out was 1.
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
