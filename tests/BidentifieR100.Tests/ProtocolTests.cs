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
            Assert.Throws<ArgumentNullException>(() => SendReceive.SendAndReceive(null, new ReceiveOX(), commands.StatusRequest(), out _));
            ICommunication closed = new CommunicationRS232(new RS232Comm("/dev/null", BaudRate.BAUDRATE_57600));
            Exception error = Assert.Throws<Exception>(() => SendReceive.SendAndReceive(closed, new ReceiveOX(), commands.StatusRequest(), out _));
            Assert.Equal("The system is not connected", error.Message);
        }

        [Fact]
        public void FlirCommFrameRules()
        {
            byte[] named = commands.SetPositionName(2, "abc");
            Assert.Equal(new byte[] { 0xE6, 8, 0x37, 2, (byte)'a', (byte)'b', (byte)'c' }, named.Take(7));
            Assert.Equal(CheckSumEvdebex.CheckSum(named.Take(7).ToArray()), named);

            Assert.Empty(commands.Palette(7));
            Assert.Equal(commands.Zoom(1), commands.Zoom(1.9));
            Assert.Throws<OverflowException>(() => commands.SetNucTimeInterval(300));
        }

        [Fact]
        public void FlirFrameCarriesHeaderAndDataCrc()
        {
            Assert.Equal(new byte[] { 0x6E, 0x00, 0x00, 0x82, 0x00, 0x02, 0xAA, 0xC3, 0x16, 0x00, 0xA9, 0xD5 }, commands.TakeSnapshot());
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

            File.WriteAllText(path, "null");
            Assert.Null(configurator.Read(path));
        }

        [Fact]
        public void SshCommandToUnconnectedClientGivesNothing()
        {
            using (SshClient client = new SshClient("localhost", SSH.user, SSH.psw))
            {
                Assert.Equal("", SSH.SendToMcuSsh(EvdebexCmd.SSH_Status, client));
            }
        }
    }
}
