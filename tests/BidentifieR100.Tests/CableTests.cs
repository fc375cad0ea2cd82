using BidentifieR100.Interfaces;
using BidentifieR100.Protocols;
using EvdebexSDK.Communication;
using SDK;
using System.Text;
using Xunit;

namespace BidentifieR100.Tests
{
    public class CableTests : IClassFixture<CameraLink>
    {
        private readonly ICommunication communication;
        /// <summary>
        /// Set once when the fixture joins the link; CableConnectAnswersStatus asserts it, so a
        /// failed handshake shows up as a failing test.
        /// </summary>
        private readonly bool connected;
        private readonly Commands commands = new FlirComm();

        public CableTests(CameraLink link)
        {
            communication = link.Communication;
            connected = link.Connected;
        }

        /// <summary>
        /// Every call asserts that the exchange succeeded before its reply is used. A null receiver
        /// means the ReceiveOX default.
        /// </summary>
        private byte[] Exchange(byte[] frame, IReceive receive = null)
        {
            Assert.True(SendReceive.SendAndReceive(communication, receive ?? new ReceiveOX(), frame, out byte[] result));
            return result;
        }

        [Fact]
        public void CableConnectAnswersStatus()
        {
            Assert.True(connected);
            Assert.Equal(1, Exchange(commands.StatusRequest())[3]);
        }

        [Fact]
        public void PaletteIsSetAndReadBack()
        {
            Exchange(CheckSumEvdebex.CheckSum(EvdebexCmd.setBlackHot));
            Assert.Equal(2, Exchange(commands.GetCurrnetPallete())[3]);
            Exchange(CheckSumEvdebex.CheckSum(EvdebexCmd.setWhiteHot));
            Assert.Equal(1, Exchange(commands.GetCurrnetPallete())[3]);
        }

        [Fact]
        public void NucTypeAndIntervalAreSetAndReadBack()
        {
            // SetManualNuc gives a list of frames. They are sent in order, and each reply must
            // arrive before the next frame goes.
            commands.SetManualNuc().ForEach(frame => Exchange(frame));
            Assert.Equal(1, Exchange(commands.GetFFCType())[3]);
            commands.SetAutoNuc().ForEach(frame => Exchange(frame));
            commands.SetNucTimeInterval(30).ForEach(frame => Exchange(frame));
            Assert.Equal(2, Exchange(commands.GetFFCType())[3]);
            // Only the first frame of GetAutoNucTime is sent. Its reply's byte 3 must be the 30
            // set just before.
            Assert.Equal(30, Exchange(commands.GetAutoNucTime()[0])[3]);
            Assert.Equal(EvdebexCmd.doNuc[2], Exchange(commands.DoNuc()[0])[2]);
        }

        [Fact]
        public void GpsIsSwitchedAndPositionRead()
        {
            Exchange(EvdebexCmd.Gps_Off_RS);
            // GPS replies carry their value at index 4, one later than the other replies.
            Assert.Equal(2, Exchange(EvdebexCmd.GetGpsState)[4]);
            Exchange(EvdebexCmd.Gps_On_RS);
            Assert.Equal(1, Exchange(EvdebexCmd.GetGpsState)[4]);
            Assert.Equal(1, Exchange(EvdebexCmd.GetGpsStatus)[4]);

            // Cut as MainTools.LatLng cuts it: three leading bytes and the checksum go.
            byte[] result = Exchange(EvdebexCmd.GET_LAT);
            // For a reply of n bytes, the text runs from index 3 for n - 4 bytes.
            Assert.Equal("42.6977", Encoding.UTF8.GetString(result, 3, result.Length - 4));
        }

        [Fact]
        public void PowerDisplayZoomAndStandByAreAcknowledged()
        {
            Exchange(EvdebexCmd.DeviceStandByOn);
            Assert.Equal(1, Exchange(EvdebexCmd.GetStandByStatus)[3]);
            Exchange(EvdebexCmd.DeviceStandByOff);
            Assert.Equal(2, Exchange(EvdebexCmd.GetStandByStatus)[3]);

            foreach (byte[] frame in new[] { EvdebexCmd.DeviceTurnOff, EvdebexCmd.DeviceTurnOn, EvdebexCmd.DISPLAY_TURN_OFF, EvdebexCmd.DISPLAY_TURN_ON, EvdebexCmd.disconnect })
            {
                // Each of these is only checked for having its command byte echoed back at index
                // 2.
                Assert.Equal(frame[2], Exchange(frame)[2]);
            }
            // MainTools.ZoomValue reads the zoom reply as text.
            Assert.Equal(EvdebexCmd.setZoom2[2], Exchange(commands.Zoom(1), new ReceiveText())[2]);
        }

        [Fact]
        public void FrameWithWrongChecksumGetsNoAnswer()
        {
            byte[] frame = commands.StatusRequest();
            // Raising the last byte by one makes the checksum wrong; 0xFF wraps to 0, which still
            // differs.
            frame[frame.Length - 1]++;
            Assert.False(SendReceive.SendAndReceive(communication, new ReceiveOX(), frame, out byte[] result));
            Assert.Null(result);
            // A good request right after the rejected one must still be answered.
            Assert.Equal(1, Exchange(commands.StatusRequest())[3]);
        }
    }
}
