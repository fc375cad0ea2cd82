/*
 * Declares, as abstract members, every frame builder and reply reader that one camera family must
 * supply, so callers such as NUCSettingsFlir get the bytes without knowing the wire format.
 * Builders return either a single frame or a list whose frames are sent in order. Only
 * CheckDeviceID has a body: a default built from the Evdebex table.
 */
using SDK;
using System.Collections.Generic;

namespace BidentifieR100.Protocols
{
    /// <summary>
    /// The frames one camera family understands; the program talks to the camera only through this.
    /// </summary>
    public abstract class Commands
    {
        public abstract byte[] AutoBright();
        public abstract byte[] Brightness(double slide);
        public abstract byte[] Contrast(double slide);
        public abstract byte[] Disconnect();
        public abstract List<byte[]> DoNuc();
        public abstract byte[] DowloadImage(byte[] addresImg, byte[] buffSizeImg);
        public abstract byte[] EraseAllSnapshot();
        public abstract byte[] GetAddresSizeSelectedSnapshot(byte numberOfSnapshot);
        /// <summary>
        /// NUCSettingsFlir sends each frame of this list in turn and reads the interval from byte 3
        /// of the last reply only, so the reading must come from the final frame.
        /// </summary>
        public abstract List<byte[]> GetAutoNucTime();
        public abstract byte[] GetCurrnetPallete();
        public abstract byte[] GetFFCType();
        public abstract byte[] GetFirmwareVer();
        public abstract byte[] GetPositionName(int position);
        public abstract byte[] GetPositionStatus();
        public abstract byte[] GetReticle();
        public abstract byte[] GetReticleState();
        public abstract byte[] GetSnapshotNumberByteArea();
        public abstract byte[] GetTypeofPosition(int input);
        public abstract byte[] GetVideoStandart();
        public abstract byte[] ManualBright();
        public abstract byte[] Palette(int comboIthems);
        public abstract byte[] PlaybackSnapshot(byte snapshotNumber);
        public abstract byte[] ReadSnapshotAddresSize();
        /// <summary>
        /// The Returned members and ReturnPaletteValue read a reply instead of building a frame.
        /// </summary>
        public abstract bool ReturnedReticleState(byte[] reticleState);
        public abstract int ReturnedReticleType(byte[] reticle);
        public abstract byte[] ReturnLiveVideo();
        public abstract byte ReturnPaletteValue(byte[] result);
        public abstract List<byte[]> SetAutoNuc();
        public abstract byte[] SetCurrentPalette(int comboIthems);
        public abstract byte[] SetDataChanges();
        public abstract List<byte[]> SetExternalNuc();
        public abstract List<byte[]> SetManualNuc();
        /// <summary>
        /// NUCSettingsFlir passes a value parsed as a byte, so from that caller this receives only
        /// 0 to 255.
        /// </summary>
        public abstract List<byte[]> SetNucTimeInterval(int value);
        public abstract byte[] SetPositionName(int position, string name);
        public abstract byte[] SetReticleCenter(int position);
        public abstract byte[] SetReticlePosition(int position);
        public abstract byte[] SetReticleType(int index);
        public abstract byte[] SetVideoStandard(byte standard);
        public abstract byte[] StatusRequest();
        public abstract byte[] StrechMode(bool index);
        public abstract byte[] TakeSnapshot();
        public abstract byte[] Zoom(double slide);
        public abstract byte[] UnlockBuffering();
        public abstract byte[] UnlockDirect();
        public abstract byte[] EvdebexPass();

        /// <summary>
        /// This is the one virtual member: a family that does not override it asks for its id with
        /// the Evdebex GetDeviceId frame plus its checksum.
        /// </summary>
        public virtual byte[] CheckDeviceID()
        {
            return CheckSumEvdebex.CheckSum(EvdebexCmd.GetDeviceId);
        }
    }
}
