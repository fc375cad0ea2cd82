/*
 * Builds the camera's command bytes once, as static fields filled during type initialization in
 * the order they appear. Raw heads, one-byte arguments and checksum-free frames are kept for
 * callers to join and complete, while some frames are completed here with
 * CheckSumEvdebex.CheckSum. The SSH strings turn either kind into a websimulator.py command line
 * through Web, which adds a checksum only when one is absent. Static initializers run top to
 * bottom, so each SSH string must stay below the arrays it reads; placed above them, it would read
 * null and the type would fail to initialize.
 */
using SDK;
using System;

namespace BidentifieR100
{
    /// <summary>
    /// The camera's command table. A frame is 0xE6, its whole length, the command code, the data and
    /// a checksum. Heads and data bytes are joined by the callers; frames that are sent as they are
    /// carry their checksum. The SSH commands run on the camera: the camera-control ones hand the
    /// same frames in hex to websimulator.py, whose reply is read back with READ_SSH.
    /// </summary>
    internal static class EvdebexCmd
    {
        // Frames without their checksum.
        public static readonly byte[] statusRequest = { 0xE6, 0x04, 0x01 };
        /// <summary>
        /// The length byte counts the checksum still to come: these three bytes plus one make 0x04,
        /// and the four-byte zoom and palette frames below carry 0x05.
        /// </summary>
        public static readonly byte[] doNuc = { 0xE6, 0x04, 0x02 };
        /// <summary>
        /// readonly fixes only the field's reference, so bytes written into one of these arrays
        /// would change every frame later built from it. The SSH strings are computed once and
        /// would keep the old bytes.
        /// </summary>
        public static readonly byte[] setZoom1 = { 0xE6, 0x05, 0x03, 0x01 };
        public static readonly byte[] setZoom2 = { 0xE6, 0x05, 0x03, 0x02 };
        public static readonly byte[] setZoom3 = { 0xE6, 0x05, 0x03, 0x04 };
        /// <summary>
        /// These hold the same bytes as Pallette followed by SetWhiteHotP or SetBlackHotP, so
        /// either route yields the same frame.
        /// </summary>
        public static readonly byte[] setWhiteHot = { 0xE6, 0x05, 0x04, 0x01 };
        public static readonly byte[] setBlackHot = { 0xE6, 0x05, 0x04, 0x02 };
        public static readonly byte[] GetReticleState = { 0xE6, 0x04, 0x07 };
        public static readonly byte[] UnlockDeviceBuffer = { 0xE6, 0x04, 0x08 };
        public static readonly byte[] UnlockDeviceDirect = { 0xE6, 0x04, 0x09 };
        public static readonly byte[] EvdebexPassword = { 0xE6, 0x04, 0x0A };
        /// <summary>
        /// Commands.CheckDeviceID completes this frame with CheckSumEvdebex.CheckSum for every
        /// camera family that does not override it.
        /// </summary>
        public static readonly byte[] GetDeviceId = { 0xE6, 0x04, 0x0B };
        public static readonly byte[] GetNucInterval = { 0xE6, 0x04, 0x31 };
        public static readonly byte[] GetPositionStatus = { 0xE6, 0x04, 0x33 };

        // Frame heads; one argument byte and the checksum follow.
        public static readonly byte[] Pallette = { 0xE6, 0x05, 0x04 };
        public static readonly byte[] NucType = { 0xE6, 0x05, 0x05 };
        public static readonly byte[] ReticleType = { 0xE6, 0x05, 0x06 };
        public static readonly byte[] SetNucInterval = { 0xE6, 0x05, 0x30 };
        public static readonly byte[] GetPositionName = { 0xE6, 0x05, 0x32 };
        public static readonly byte[] SetPositionStatus = { 0xE6, 0x05, 0x34 };
        public static readonly byte[] setReticleCenter = { 0xE6, 0x05, 0x35 };
        public static readonly byte[] GetPositionType = { 0xE6, 0x05, 0x36 };

        // Arguments; 0x00 asks for the current value.
        public static readonly byte[] GetCurrentPalette = { 0x00 };
        /// <summary>
        /// Each argument is a one-element array so that ConcatTool.Concat can append it to a head.
        /// The same byte means different things under different heads: 0x01 is white hot after
        /// Pallette but manual after NucType.
        /// </summary>
        public static readonly byte[] SetWhiteHotP = { 0x01 };
        public static readonly byte[] SetBlackHotP = { 0x02 };
        public static readonly byte[] SetRainP = { 0x03 };
        public static readonly byte[] SetRainbowP = { 0x04 };
        public static readonly byte[] Isotherm = { 0x05 };
        public static readonly byte[] GetNucType = { 0x00 };
        public static readonly byte[] SetManualNuc = { 0x01 };
        public static readonly byte[] SetAutoNuc = { 0x02 };
        public static readonly byte[] SetExternelNuc = { 0x03 };
        public static readonly byte[] GetReticle = { 0x00 };

        // Complete frames.
        public static readonly byte[] GetGpsState = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x04, 0x10 });
        /// <summary>
        /// Each of these calls CheckSumEvdebex.CheckSum once while the type initializes. An
        /// exception there would surface as a TypeInitializationException on the first use of any
        /// member of the class.
        /// </summary>
        public static readonly byte[] GetGpsStatus = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x04, 0x11 });
        public static readonly byte[] GET_LAT = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x04, 0x12 });
        public static readonly byte[] GET_LNT = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x04, 0x13 });
        /// <summary>
        /// Gps_On_RS and Gps_Off_RS share code 0x14 and differ only in the argument, 0x01 or 0x02;
        /// the pairs for 0x16, 0x17 and 0x18 follow the same pattern.
        /// </summary>
        public static readonly byte[] Gps_On_RS = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x05, 0x14, 0x01 });
        public static readonly byte[] Gps_Off_RS = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x05, 0x14, 0x02 });
        public static readonly byte[] GetStandByStatus = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x04, 0x15 });
        public static readonly byte[] DeviceStandByOn = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x05, 0x16, 0x01 });
        public static readonly byte[] DeviceStandByOff = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x05, 0x16, 0x02 });
        public static readonly byte[] DeviceTurnOn = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x05, 0x17, 0x01 });
        public static readonly byte[] DeviceTurnOff = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x05, 0x17, 0x02 });
        public static readonly byte[] DISPLAY_TURN_ON = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x05, 0x18, 0x01 });
        public static readonly byte[] DISPLAY_TURN_OFF = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x05, 0x18, 0x02 });
        public static readonly byte[] disconnect = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x04, 0x19 });
        public static readonly byte[] FirmwareVer = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x04, 0x1A });
        public static readonly byte[] EraseAllSnapshot = CheckSumEvdebex.CheckSum(new byte[] { 0xE6, 0x04, 0x1B });

        // Camera control over SSH: the frames above, in hex, for websimulator.py.
        public static readonly string SSH_Status = Web(statusRequest);
        /// <summary>
        /// Pallette plus GetCurrentPalette gives E6 05 04 00, four bytes against a declared 5, so
        /// Web appends the checksum.
        /// </summary>
        public static readonly string SSH_GET_PALETTE = Web(ConcatTool.Concat(Pallette, GetCurrentPalette));
        public static readonly string SSH_WH = Web(setWhiteHot);
        public static readonly string SSH_BH = Web(setBlackHot);
        public static readonly string SSH_GET_NUC = Web(ConcatTool.Concat(NucType, GetNucType));
        public static readonly string SSH_NUC_MANUAL = Web(ConcatTool.Concat(NucType, SetManualNuc));
        public static readonly string SSH_NUC_AUTO = Web(ConcatTool.Concat(NucType, SetAutoNuc));
        public static readonly string SSH_NUC_EXT = Web(ConcatTool.Concat(NucType, SetExternelNuc));
        public static readonly string SSH_GET_NUC_INTERVAL = Web(GetNucInterval);
        public static readonly string SSH_NUC = Web(doNuc);
        public static readonly string SSH_ZOOM_OFF = Web(setZoom1);
        public static readonly string SSH_ZOOMx2 = Web(setZoom2);
        public static readonly string SSH_ZOOMx4 = Web(setZoom3);
        /// <summary>
        /// GetGpsState is already four bytes with a declared 4, so Web passes it on unchanged
        /// instead of adding a second checksum.
        /// </summary>
        public static readonly string SSH_GPS_GET = Web(GetGpsState);
        public static readonly string SSH_GPS_ON = Web(Gps_On_RS);
        public static readonly string SSH_GPS_OFF = Web(Gps_Off_RS);
        public static readonly string SSH_GET_STANDBY_ON = Web(DeviceStandByOn);
        public static readonly string SSH_GET_STANDBY_OFF = Web(DeviceStandByOff);
        public static readonly string SSH_DEVICE_OFF = Web(DeviceTurnOff);
        public static readonly string SSH_DISPLAY_ON = Web(DISPLAY_TURN_ON);
        public static readonly string SSH_DISPLAY_OFF = Web(DISPLAY_TURN_OFF);
        public static readonly string SSH_Disconnect = Web(disconnect);

        // Shell commands on the camera.
        public const string READ_SSH = "cat /home/user/bidentifier/websimulator.out";
        public const string SSH_STARTSTREAM_ON = "/home/user/bidentifier/stream.sh start";
        public const string SSH_STARTSTREAM_OFF = "/home/user/bidentifier/stream.sh stop";
        public const string SSH_RECORD_ON = "/home/user/bidentifier/record.sh start /media";
        public const string SSH_RECORD_OFF = "/home/user/bidentifier/record.sh stop";
        public const string SSH_SNAPSHOT = "/home/user/bidentifier/snapshot.sh /media";
        public const string GETGPSLOCATION_WIFI = "cat /home/user/bidentifier/gps_position";
        public const string WIFI_HOTSPOT = "/home/user/bidentifier/wifi.sh hotspot";
        public const string WIFI_CLIENT = "/home/user/bidentifier/wifi.sh client /home/user/bidentifier/rtr_ssid";
        public const string UPDATELocal = "swupdate -i /media/bdr-100e-update.swu -p \"reboot\"";
        public const string FLASH = "/bdr/flash.sh";

        /// <summary>
        /// Turns a frame into a websimulator.py command line, completing it first if needed. It
        /// reads frame[1], so it expects at least the two-byte head.
        /// </summary>
        private static string Web(byte[] frame)
        {
            // The declared length counts the checksum, so a frame whose size already equals
            // frame[1] is complete. statusRequest has 3 bytes against 4 and is checksummed;
            // GET_LAT has 4 against 4 and is kept.
            byte[] complete = frame.Length == frame[1] ? frame : CheckSumEvdebex.CheckSum(frame);
            // BitConverter.ToString writes upper-case hex pairs joined by dashes. Removing the
            // dashes and lowering the text gives, for statusRequest, the argument e60401 followed
            // by the checksum's two hex digits.
            return "/home/user/bidentifier/websimulator.py " + BitConverter.ToString(complete).Replace("-", "").ToLower();
        }
    }
}
