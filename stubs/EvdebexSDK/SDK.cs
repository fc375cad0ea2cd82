// Stand-in for the frame tools of the camera maker's SDK, which can't be had.
using System.Linq;

namespace SDK
{
    /// <summary>
    /// Camera frames end with one byte: the low byte of the sum of all bytes before it.
    /// </summary>
    public static class CheckSumEvdebex
    {
        public static byte[] CheckSum(byte[] frame)
        {
            byte sum = (byte)frame.Sum(b => b);
            return ConcatTool.Concat(frame, sum);
        }
    }

    /// <summary>
    /// CRC-16/CCITT (polynomial 0x1021, initial 0) of the first count bytes, high byte first.
    /// </summary>
    public static class CheckSumFlir
    {
        public static byte[] CheckSum(byte[] bytes, int count)
        {
            ushort crc = 0;
            for (int i = 0; i < count; i++)
            {
                crc ^= (ushort)(bytes[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return new[] { (byte)(crc >> 8), (byte)crc };
        }
    }

    public static class ConcatTool
    {
        public static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        public static byte[] Concat(byte[] head, byte tail)
        {
            return Concat(head, new[] { tail });
        }
    }
}
