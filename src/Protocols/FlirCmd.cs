using SDK;

namespace BidentifieR100.Protocols
{
    /// <summary>
    /// Parts of the camera core's frames: 0x6E, two zero bytes and the function, a two-byte byte
    /// count, the CRC of those six bytes, the data and the CRC of the data.
    /// </summary>
    internal static class FlirCmd
    {
        public static readonly byte[] VIDEO_STANDARD = { 0x6E, 0x00, 0x00, 0x72 };
        public static readonly byte[] STRETCH_MODE = { 0x6E, 0x00, 0x00, 0x4F };
        public static readonly byte[] TRANSFER_FRAME = { 0x6E, 0x00, 0x00, 0x82 };
        public static readonly byte[] READ_MEMORY = { 0x6E, 0x00, 0x00, 0xD2 };
        public static readonly byte[] GET_NUC_ADDRESS = { 0x6E, 0x00, 0x00, 0xD4 };

        public static readonly byte[] byteCount0 = { 0x00, 0x00 };
        public static readonly byte[] byteCount2 = { 0x00, 0x02 };
        public static readonly byte[] byteCount4 = { 0x00, 0x04 };
        public static readonly byte[] byteCount6 = { 0x00, 0x06 };

        public static readonly byte[] STRETCH_ON = { 0x00, 0x01 };
        public static readonly byte[] STRETCH_OFF = { 0x00, 0x00 };
        public static readonly byte[] TAKE_SNAPSHOT = { 0x16, 0x00 };
        public static readonly byte[] GetSnapshotNumberByteArea = { 0xFF, 0xFF, 0x00, 0x13 };
        public static readonly byte[] ReadSnapshotLocationMemory = { 0xFF, 0xFE, 0x00, 0x13 };

        private static readonly byte[] SetDefaultsHeader = { 0x6E, 0x00, 0x00, 0x01, 0x00, 0x00 };
        public static readonly byte[] SET_DEFAULTS = ConcatTool.Concat(SetDefaultsHeader, CheckSumFlir.CheckSum(SetDefaultsHeader, SetDefaultsHeader.Length));
    }
}
