/*
 * Each override returns the bytes to send for one device command and does no I/O itself. An
 * Evdebex-framed command is a table entry, sometimes with a parameter byte appended, passed
 * through CheckSumEvdebex.CheckSum. A Flir-framed command is a command code and byte count
 * followed by a header checksum, then the data and a checksum over the data. GetVideoStandart
 * sends the header part alone. A few overrides return a stored table entry with no checksum step,
 * and some return a fixed one-byte array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SDK;

namespace BidentifieR100.Protocols
{
    /// <summary>
    /// Builds the command packets for this unit. Some commands use the checksummed Evdebex framing
    /// and others use the Flir framing, where the header and the data each carry their own
    /// checksum.
    /// </summary>
    public class FlirComm:Commands
    {
        public FlirComm( )
        {
        }

        /// <summary>
        /// Returns the fixed array {1}. Brightness, Contrast and ManualBright do the same and
        /// ignore their arguments.
        /// </summary>
        public override byte[] AutoBright( )
        {
            byte[] retVal = new byte[] { 1 };
            return retVal;
        }

        public override byte[] Brightness( double slide )
        {
            byte[] retVal = new byte[] { 1 };
            return retVal;
        }

        public override byte[] Contrast( double slide )
        {
            byte[] retVal = new byte[] { 1 };
            return retVal;
        }

        /// <summary>
        /// Returned as stored in EvdebexCmd, with no CheckSumEvdebex step. EraseAllSnapshot,
        /// GetFirmwareVer and SetDataChanges are handled the same way.
        /// </summary>
        public override byte[] Disconnect( )
        {
            byte[] retVal = EvdebexCmd.disconnect;
            return retVal;
        }

        /// <summary>
        /// The base signature returns a list of packets; here the list always holds one checksummed
        /// packet, as in the other NUC overrides.
        /// </summary>
        public override List<byte[]> DoNuc( )
        {
            List<byte[]> retVal = new List<byte[]> { CheckSumEvdebex.CheckSum( EvdebexCmd.doNuc) };
            return retVal;
        }

        /// <summary>
        /// Flir frame: READ_MEMORY and byteCount6, their checksum, then the address and size bytes,
        /// and a checksum over those two together. The header checksum is given the concatenated
        /// bytes and their length, which is the pattern every Flir frame here follows.
        /// </summary>
        public override byte[] DowloadImage(byte[] addresImg, byte[] buffSizeImg)
        {
            byte[] crcHeader = CheckSumFlir.CheckSum(ConcatTool.Concat(FlirCmd.READ_MEMORY, FlirCmd.byteCount6), ConcatTool.Concat(FlirCmd.READ_MEMORY, FlirCmd.byteCount6).Length);
            byte[] crcData = CheckSumFlir.CheckSum(ConcatTool.Concat(addresImg, buffSizeImg), ConcatTool.Concat(addresImg, buffSizeImg).Length);
            byte[] retVal = ConcatTool.Concat(FlirCmd.READ_MEMORY, FlirCmd.byteCount6, crcHeader,addresImg,buffSizeImg,crcData);
            return retVal;
        }

        public override byte[] EraseAllSnapshot( )
        {
            byte[] retVal = EvdebexCmd.EraseAllSnapshot;
            return retVal;
        }

        /// <summary>
        /// Uses GET_NUC_ADDRESS with a four-byte data block whose second byte is the snapshot
        /// number. Snapshot 5 gives data 00 05 00 13, followed by its checksum.
        /// </summary>
        public override byte[] GetAddresSizeSelectedSnapshot(byte numberOfSnapshot)
        {
            byte[] crcHeader = CheckSumFlir.CheckSum(ConcatTool.Concat(FlirCmd.GET_NUC_ADDRESS, FlirCmd.byteCount4), ConcatTool.Concat(FlirCmd.GET_NUC_ADDRESS, FlirCmd.byteCount4).Length);
            byte[] data = { 0x00, numberOfSnapshot, 0x00, 0x13 };
            byte[] crcData = CheckSumFlir.CheckSum(data, data.Length);
            byte[] retVal = ConcatTool.Concat(FlirCmd.GET_NUC_ADDRESS, FlirCmd.byteCount4, crcHeader,data,crcData);
            return retVal;
        }

        public override List<byte[]> GetAutoNucTime()
        {
            List<byte[]> retVal = new List<byte[]> { CheckSumEvdebex.CheckSum(EvdebexCmd.GetNucInterval) };
            return retVal;
        }

        /// <summary>
        /// Prefixing with EvdebexCmd.Pallette matches how PaletteComands builds the set commands.
        /// </summary>
        public override byte[] GetCurrnetPallete( )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( ConcatTool.Concat(EvdebexCmd.Pallette, EvdebexCmd.GetCurrentPalette) );
            return retVal;
        }

        public override byte[] GetFFCType( )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( ConcatTool.Concat( EvdebexCmd.NucType , EvdebexCmd.GetNucType) );
            return retVal;
        }

        public override byte[] GetFirmwareVer( )
        {
            byte[] retVal = EvdebexCmd.FirmwareVer;
            return retVal;
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException for a position outside 0 to 255. The same holds
        /// for every int parameter converted below.
        /// </summary>
        public override byte[] GetPositionName( int position )
        {
            byte[] conv = { Convert.ToByte( position ) };
            byte[] retVal = CheckSumEvdebex.CheckSum( ConcatTool.Concat( EvdebexCmd.GetPositionName, conv ) );
            return retVal;
        }

        public override byte[] GetPositionStatus( )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( EvdebexCmd.GetPositionStatus );
            return retVal;
        }

        public override byte[] GetReticle( )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( ConcatTool.Concat( EvdebexCmd.ReticleType, EvdebexCmd.GetReticle ) );
            return retVal;
        }

        public override byte[] GetReticleState( )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( EvdebexCmd.GetReticleState );
            return retVal;
        }

        /// <summary>
        /// Uses the same header as GetAddresSizeSelectedSnapshot and ReadSnapshotAddresSize; only
        /// the stored data block differs.
        /// </summary>
        public override byte[] GetSnapshotNumberByteArea()
        {
            byte[] crcHeader = CheckSumFlir.CheckSum(ConcatTool.Concat(FlirCmd.GET_NUC_ADDRESS, FlirCmd.byteCount4), ConcatTool.Concat(FlirCmd.GET_NUC_ADDRESS, FlirCmd.byteCount4).Length);
            byte[] crcData = CheckSumFlir.CheckSum(FlirCmd.GetSnapshotNumberByteArea, FlirCmd.GetSnapshotNumberByteArea.Length);
            byte[] retVal = ConcatTool.Concat(FlirCmd.GET_NUC_ADDRESS, FlirCmd.byteCount4, crcHeader, FlirCmd.GetSnapshotNumberByteArea, crcData);
            return retVal;
        }

        public override byte[] GetTypeofPosition( int input )
        {
            byte[] conv = { Convert.ToByte( input ) };
            byte[] retVal = CheckSumEvdebex.CheckSum( ConcatTool.Concat( EvdebexCmd.GetPositionType, conv ) );
            return retVal;
        }

        /// <summary>
        /// A byte count of 0 means no data block, so the frame ends after the header checksum.
        /// </summary>
        public override byte[] GetVideoStandart()
        {
            byte[] header = ConcatTool.Concat(FlirCmd.VIDEO_STANDARD, FlirCmd.byteCount0);
            byte[] crcHeader = CheckSumFlir.CheckSum(header, header.Length);
            byte[] retVal = ConcatTool.Concat(header, crcHeader);
            return retVal;
        }

        public override byte[] ManualBright( )
        {
            byte[] retVal = new byte[] { 1 };
            return retVal;
        }

        /// <summary>
        /// Maps combo index 0 to 4 to the white hot, black hot, rain, rainbow and isotherm entries.
        /// Any other index returns an empty array. SetCurrentPalette builds the same packets.
        /// </summary>
        public override byte[] Palette( int comboIthems )
        {
            byte[] retVal = new byte[0];
            if (comboIthems == 0)
            {
                retVal = PaletteComands( EvdebexCmd.SetWhiteHotP ); 
            }
            if (comboIthems == 1)
            {
                retVal = PaletteComands( EvdebexCmd.SetBlackHotP );
            }
            if (comboIthems == 2)
            {
                retVal = PaletteComands( EvdebexCmd.SetRainP );
            }
            if (comboIthems == 3)
            {
                retVal = PaletteComands( EvdebexCmd.SetRainbowP );
            }
            if (comboIthems == 4)
            {
                retVal = PaletteComands( EvdebexCmd.Isotherm );
            }
            return retVal;
        }

        /// <summary>
        /// Prefixes the palette argument with EvdebexCmd.Pallette and applies the Evdebex checksum.
        /// </summary>
        private byte[] PaletteComands( byte[] argument )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( ConcatTool.Concat( EvdebexCmd.Pallette, argument ) );
            return retVal;
        }

        /// <summary>
        /// TRANSFER_FRAME with data 17, the snapshot number, 00, 01; snapshot 3 gives 17 03 00 01
        /// plus its checksum. ReturnLiveVideo uses the same command with data 17 00 00 00.
        /// </summary>
        public override byte[] PlaybackSnapshot(byte snapshotNumber)
        {
            byte[] headerData = { 0x17, snapshotNumber };
            byte[] data = { 0x00, 0x01 };
            byte[] crcHeader = CheckSumFlir.CheckSum(ConcatTool.Concat(FlirCmd.TRANSFER_FRAME, FlirCmd.byteCount4), ConcatTool.Concat(FlirCmd.TRANSFER_FRAME, FlirCmd.byteCount4).Length);
            byte[] crcData = CheckSumFlir.CheckSum(ConcatTool.Concat(headerData,data), ConcatTool.Concat(headerData, data).Length);
            byte[] retVal = ConcatTool.Concat(FlirCmd.TRANSFER_FRAME,FlirCmd.byteCount4,crcHeader,headerData,data,crcData);
            return retVal;
        }

        public override byte[] ReadSnapshotAddresSize()
        {
            byte[] crcHeader = CheckSumFlir.CheckSum(ConcatTool.Concat(FlirCmd.GET_NUC_ADDRESS, FlirCmd.byteCount4), ConcatTool.Concat(FlirCmd.GET_NUC_ADDRESS, FlirCmd.byteCount4).Length);
            byte[] crcData = CheckSumFlir.CheckSum(FlirCmd.ReadSnapshotLocationMemory, FlirCmd.ReadSnapshotLocationMemory.Length);
            byte[] retVal = ConcatTool.Concat(FlirCmd.GET_NUC_ADDRESS, FlirCmd.byteCount4,crcHeader,FlirCmd.ReadSnapshotLocationMemory,crcData);
            return retVal;
        }

        /// <summary>
        /// Reads byte 3 of the reply: 1 gives true, and 0 or any other value gives false. A reply
        /// shorter than four bytes throws IndexOutOfRangeException.
        /// </summary>
        public override bool ReturnedReticleState( byte[] reticleState )
        {
            bool retVal = false;
            switch (reticleState[3])
            {
                case 0:
                    retVal = false;
                    break;
                case 1:
                    retVal = true;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Returns byte 3 minus one, so a reported 1 becomes index 0 and a 0 becomes -1.
        /// </summary>
        public override int ReturnedReticleType( byte[] reticle )
        {
            int retVal = ( reticle[3] - 1 );
            return retVal;
        }

        public override byte[] ReturnLiveVideo()
        {
            byte[] crcHeader = CheckSumFlir.CheckSum(ConcatTool.Concat(FlirCmd.TRANSFER_FRAME, FlirCmd.byteCount4), ConcatTool.Concat(FlirCmd.TRANSFER_FRAME, FlirCmd.byteCount4).Length);
            byte[] data = { 0x17,0x00,0x00,0x00 };
            byte[] crcData = CheckSumFlir.CheckSum(data, data.Length);
            byte[] retVal = ConcatTool.Concat(FlirCmd.TRANSFER_FRAME,FlirCmd.byteCount4,crcHeader,data,crcData);
            return retVal;
        }

        /// <summary>
        /// Takes the second-to-last reply byte; for a six-byte reply that is index 4. The reply
        /// needs at least two bytes.
        /// </summary>
        public override byte ReturnPaletteValue(byte[] result)
        {
            byte retVal = result[result.Length - 2];
            return retVal; 
        }

        public override List<byte[]> SetAutoNuc( )
        {
            List<byte[]> retVal = new List<byte[]> { CheckSumEvdebex.CheckSum( ConcatTool.Concat(EvdebexCmd.NucType, EvdebexCmd.SetAutoNuc) ) };
            return retVal;
        }

        /// <summary>
        /// Uses the same index-to-palette mapping as Palette.
        /// </summary>
        public override byte[] SetCurrentPalette( int comboIthems )
        {
            byte[] retVal = new byte[0];
            if (comboIthems == 0)
            {
                retVal = PaletteComands( EvdebexCmd.SetWhiteHotP );
            }
            if (comboIthems == 1)
            {
                retVal = PaletteComands( EvdebexCmd.SetBlackHotP );
            }
            if (comboIthems == 2)
            {
                retVal = PaletteComands( EvdebexCmd.SetRainP );
            }
            if (comboIthems == 3)
            {
                retVal = PaletteComands( EvdebexCmd.SetRainbowP );
            }
            if (comboIthems == 4)
            {
                retVal = PaletteComands( EvdebexCmd.Isotherm );
            }
            return retVal;
        }

        public override byte[] SetDataChanges()
        {
            byte[] retVal = FlirCmd.SET_DEFAULTS;
            return retVal;
        }

        public override List<byte[]> SetExternalNuc( )
        {
            List<byte[]> retVal = new List<byte[]> { CheckSumEvdebex.CheckSum( ConcatTool.Concat(EvdebexCmd.NucType, EvdebexCmd.SetExternelNuc) ) };
            return retVal;
        }

        public override List<byte[]> SetManualNuc( )
        {
            List<byte[]> retVal = new List<byte[]> { CheckSumEvdebex.CheckSum( ConcatTool.Concat( EvdebexCmd.NucType, EvdebexCmd.SetManualNuc ) ) };
            return retVal;
        }

        /// <summary>
        /// The value is sent as one byte, so 30 works but 300 throws OverflowException.
        /// </summary>
        public override List<byte[]> SetNucTimeInterval(int value)
        {
            List<byte[]> retVal = new List<byte[]>();
            byte[] conv = {Convert.ToByte(value) };
            retVal.Add(CheckSumEvdebex.CheckSum(ConcatTool.Concat(EvdebexCmd.SetNucInterval, conv )));
            return retVal;
        }

        /// <summary>
        /// Each character is cast to byte, keeping only its low eight bits. The packet is E6, a
        /// length of 5 plus the name length, 37 and the position, then the name bytes, all passed
        /// through the Evdebex checksum. "AB" at position 2 gives E6 07 37 02 41 42 before that
        /// step.
        /// </summary>
        public override byte[] SetPositionName( int position, string name )
        {
            char[] namech = name.ToCharArray();
            List<byte> aaa = new List<byte>();
            foreach (var char2 in namech)
            {
                aaa.Add((byte)char2);
            }
            // The Select copies the bytes unchanged.
            byte[] sss = aaa.Select(a => (byte)a).ToArray();
            byte first = 0xE6;
            // A name longer than 250 characters pushes this past 255, and Convert.ToByte then
            // throws.
            int length = 5 + sss.Length;
            byte header = 0x37;
            byte position2 = Convert.ToByte(position);
            byte[] headerrr = { first, Convert.ToByte(length), header, position2 };
            byte[] retVal = CheckSumEvdebex.CheckSum(ConcatTool.Concat(headerrr, sss));
            return retVal;
        }

        public override byte[] SetReticleCenter( int position )
        {
            byte[] conv = { Convert.ToByte( position ) };
            byte[] retVal = CheckSumEvdebex.CheckSum( ConcatTool.Concat( EvdebexCmd.setReticleCenter, conv ) );
            return retVal;
        }

        /// <summary>
        /// The position byte is appended through a ConcatTool overload that takes a single byte.
        /// </summary>
        public override byte[] SetReticlePosition( int position )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( ConcatTool.Concat(EvdebexCmd.SetPositionStatus, Convert.ToByte(position)) );
            return retVal;
        }

        public override byte[] SetReticleType( int index )
        {
            byte[] conv = { Convert.ToByte( index ) };
            byte[] retVal = CheckSumEvdebex.CheckSum( ConcatTool.Concat( EvdebexCmd.ReticleType, conv ) );
            return retVal;
        }

        /// <summary>
        /// The data is 00 followed by the standard byte: two bytes, matching byteCount2.
        /// </summary>
        public override byte[] SetVideoStandard(byte standard)
        {
            byte[] data = { 0x00, standard };
            byte[] header = ConcatTool.Concat(FlirCmd.VIDEO_STANDARD, FlirCmd.byteCount2);
            byte[] crcHeader = CheckSumFlir.CheckSum(header, header.Length);
            byte[] crcData = CheckSumFlir.CheckSum(data, data.Length);
            byte[] retVal = ConcatTool.Concat(header, crcHeader, data, crcData);
            return retVal;
        }

        public override byte[] StatusRequest( )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( EvdebexCmd.statusRequest );
            return retVal;
        }

        /// <summary>
        /// true selects the STRETCH_ON data and false the STRETCH_OFF data; both share the
        /// STRETCH_MODE header with byteCount2.
        /// </summary>
        public override byte[] StrechMode(bool index)
        {
            byte[] retVal = new byte[0];
            if (index)
            {
                byte[] header = ConcatTool.Concat(FlirCmd.STRETCH_MODE, FlirCmd.byteCount2);
                byte[] crcHeader = CheckSumFlir.CheckSum(header, header.Length);
                byte[] crcData = CheckSumFlir.CheckSum(FlirCmd.STRETCH_ON, FlirCmd.STRETCH_ON.Length);
                retVal = ConcatTool.Concat(header, crcHeader, FlirCmd.STRETCH_ON, crcData);
            }
            else
            {
                byte[] header2 = ConcatTool.Concat(FlirCmd.STRETCH_MODE, FlirCmd.byteCount2);
                byte[] crcHeader2 = CheckSumFlir.CheckSum(header2, header2.Length);
                byte[] crcData2 = CheckSumFlir.CheckSum(FlirCmd.STRETCH_OFF, FlirCmd.STRETCH_ON.Length);
                retVal = ConcatTool.Concat(header2, crcHeader2, FlirCmd.STRETCH_OFF, crcData2);
            }
            return retVal;
        }

        /// <summary>
        /// Uses TRANSFER_FRAME again, here with byteCount2 and the stored TAKE_SNAPSHOT data.
        /// </summary>
        public override byte[] TakeSnapshot()
        {
            byte[] crcHeader = CheckSumFlir.CheckSum(ConcatTool.Concat(FlirCmd.TRANSFER_FRAME, FlirCmd.byteCount2), ConcatTool.Concat(FlirCmd.TRANSFER_FRAME, FlirCmd.byteCount2).Length);
            byte[] crcData = CheckSumFlir.CheckSum(FlirCmd.TAKE_SNAPSHOT, FlirCmd.TAKE_SNAPSHOT.Length);
            byte[] retVal = ConcatTool.Concat(FlirCmd.TRANSFER_FRAME,FlirCmd.byteCount2,crcHeader,FlirCmd.TAKE_SNAPSHOT,crcData);
            return retVal;
        }

        /// <summary>
        /// The slider value is truncated toward zero: 1.9 selects setZoom2, -0.5 becomes 0 and
        /// selects setZoom1, and 3.0 or -1.5 return an empty array.
        /// </summary>
        public override byte[] Zoom( double slide )
        {
            byte[] retVal = new byte[0];
            int slaid = ( int )slide;
            switch (slaid)
            {
                case 0:
                    retVal = CheckSumEvdebex.CheckSum( EvdebexCmd.setZoom1 );
                    break;
                case 1:
                    retVal = CheckSumEvdebex.CheckSum( EvdebexCmd.setZoom2 );
                    break;
                case 2:
                    retVal = CheckSumEvdebex.CheckSum( EvdebexCmd.setZoom3 );
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Returns {1} whatever bits holds.
        /// </summary>
        private byte[] ZoomStatus( string bits )
        {
            byte[] retVal = new byte[] { 0X1 };
            return retVal;
        }

        /// <summary>
        /// The unlock and password packets are stored commands run through the Evdebex checksum.
        /// </summary>
        public override byte[] UnlockBuffering( )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( EvdebexCmd.UnlockDeviceBuffer );
            return retVal;
        }

        public override byte[] UnlockDirect( )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( EvdebexCmd.UnlockDeviceDirect );
            return retVal;
        }

        public override byte[] EvdebexPass( )
        {
            byte[] retVal = CheckSumEvdebex.CheckSum( EvdebexCmd.EvdebexPassword );
            return retVal;
        }
    }
}
