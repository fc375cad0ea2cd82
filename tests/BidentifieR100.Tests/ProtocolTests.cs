/*
 * Covers what runs without a camera. It checks the guards in SendAndReceive, the bytes that
 * FlirComm builds, and the receivers fed a whole reply through ArrivedLink. It also checks a JSON
 * configuration written and read back, and an SSH command on a client that never connected.
 */
using BidentifieR100.Interfaces;
using BidentifieR100.Protocols;
using EvdebexSDK.Communication;
using JSON;
using Renci.SshNet;
using SDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using RS232Comm = EvdebexSDK.Communication.CommunicationRS232.RS232Comm;

namespace BidentifieR100.Tests
{
    public class ProtocolTests
    {
        private readonly FlirComm commands = new FlirComm();

        [Fact]
        public void SendAndReceiveThrowsWithoutAnOpenLink()
        {
            // Assert.Throws needs the exact type, so a never-opened port must throw a plain
            // Exception, not a subclass.
            Assert.Throws<ArgumentNullException>(() => SendReceive.SendAndReceive(null, new ReceiveOX(), commands.StatusRequest(), out _));
            ICommunication closed = new CommunicationRS232(new RS232Comm("/dev/null", BaudRate.BAUDRATE_57600));
            Exception error = Assert.Throws<Exception>(() => SendReceive.SendAndReceive(closed, new ReceiveOX(), commands.StatusRequest(), out _));
            Assert.Equal("The system is not connected", error.Message);
        }

        [Fact]
        public void FlirCommFrameRules()
        {
            byte[] named = commands.SetPositionName(2, "abc");
            // The length byte 8 counts these seven bytes plus the checksum that follows.
            Assert.Equal(new byte[] { 0xE6, 8, 0x37, 2, (byte)'a', (byte)'b', (byte)'c' }, named.Take(7));
            // The last byte is the low byte of the sum: 0xE6+8+0x37+2+97+98+99 = 589, and 589 mod
            // 256 = 77.
            Assert.Equal(CheckSumEvdebex.CheckSum(named.Take(7).ToArray()), named);

            // An unknown palette number gives an empty frame, not an exception.
            Assert.Empty(commands.Palette(7));
            // 1.9 gives the same frame as 1, so the fraction is dropped, not rounded up.
            Assert.Equal(commands.Zoom(1), commands.Zoom(1.9));
            // 300 doesn't fit in a byte; it throws rather than wrapping to 44.
            Assert.Throws<OverflowException>(() => commands.SetNucTimeInterval(300));
            // A frame's length byte counts the whole frame.
            Assert.Equal(commands.Disconnect()[1], commands.Disconnect().Length);
            // Asking for a position's type must not set the reticle type.
            Assert.NotEqual(commands.SetReticleType(1)[2], commands.GetTypeofPosition(1)[2]);
        }

        [Fact]
        public void FlirFrameCarriesHeaderAndDataCrc()
        {
            // The byte count at indexes 4 and 5 is 2, so two data bytes follow the header CRC, and
            // the last two bytes are their CRC.
            Assert.Equal(new byte[] { 0x6E, 0x00, 0x00, 0x82, 0x00, 0x02, 0xAA, 0xC3, 0x16, 0x00, 0xA9, 0xD5 }, commands.TakeSnapshot());
        }

        [Fact]
        public void FlirFrameOf32KiBIsReceivedWhole()
        {
            // 0x6E, the function, a byte count of 0x8000, the header CRC, the data and its CRC.
            byte[] frame = ConcatTool.Concat(new byte[] { 0x6E, 0x00, 0x00, 0x82, 0x80, 0x00, 0x00, 0x00 }, new byte[0x8000], new byte[2]);
            byte[] received = null;
            // RecieveImage hands back only the data, with the 8-byte header and the 2-byte CRC
            // stripped off.
            Assert.True(new RecieveImage().Receive(new ArrivedLink(frame), ref received));
            Assert.Equal(0x8000, received.Length);
            // Each receiver gets a new ArrivedLink, because reading empties the queue.
            Assert.True(new ReceiveFlir().Receive(new ArrivedLink(frame), ref received));
            Assert.Equal(frame, received);
        }

        [Fact]
        public void ClientModeFileIsWrittenAndReadBack()
        {
            string path = Path.GetTempFileName();
            Configurator configurator = new Configurator();
            configurator.Write(path, new Config
            {
                Router = new Router { SSID = "field", Password = "secret" },
                Devices = new List<Devices> { new Devices { HostName = "BDR-100E-ABCDEF", IP_Address = "camera.local", MAC_Address = "78-04-73-AB-CD-EF" } }
            });
            Config read = configurator.Read(path);
            Assert.Equal("field", read.Router.SSID);
            Assert.Equal("78-04-73-AB-CD-EF", read.Devices.Single().MAC_Address);

            // A JSON file holding only null reads back as a null Config.
            File.WriteAllText(path, "null");
            Assert.Null(configurator.Read(path));
        }

        [Fact]
        public void SshCommandToUnconnectedClientGivesNothing()
        {
            // The client never connects, and SendToMcuSsh answers with an empty string.
            using (SshClient client = new SshClient("localhost", SSH.user, SSH.psw))
            {
                Assert.Equal("", SSH.SendToMcuSsh(EvdebexCmd.SSH_Status, client));
            }
        }
    }

    /// <summary>
    /// A link whose reply has all arrived: each read takes the next bytes in order.
    /// </summary>
    internal sealed class ArrivedLink : ICommunication
    {
        /// <summary>
        /// Queue.Dequeue throws InvalidOperationException once the reply runs out.
        /// </summary>
        private readonly Queue<byte> bytes;

        public ArrivedLink(byte[] reply)
        {
            bytes = new Queue<byte>(reply);
        }

        public int BytesToRead => bytes.Count;
        public byte HandShake { get; set; }
        public void Open() { }
        public void Close() { }
        public bool IsOpened() => true;
        public bool Send(byte[] data) => true;

        /// <summary>
        /// Matches CommunicationRS232.Receive: the first offset bytes of the buffer stay zero.
        /// </summary>
        public byte[] Receive(int offset, int count)
        {
            byte[] buffer = new byte[offset + count];
            for (int i = 0; i < count; i++)
            {
                buffer[offset + i] = bytes.Dequeue();
            }
            return buffer;
        }

        /// <summary>
        /// Takes exactly one byte and ignores the timeout. HandShake is 0 unless a test sets it.
        /// </summary>
        public bool WaitForHandShake(ref byte[] acknowledge, int timeout)
        {
            acknowledge[0] = bytes.Dequeue();
            return acknowledge[0] == HandShake;
        }
    }
}
