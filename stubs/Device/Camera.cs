// Stand-in for the camera, a device that can't be had here: it serves the camera's frames on a
// serial port, keeps its state and answers each frame the program's jobs send.
// Run: dotnet run --project stubs/Device -- PORT [LAT LON]
using BidentifieR100;
using EvdebexSDK.Communication;
using SDK;
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace Device
{
    public class Camera
    {
        private const byte DeviceId = 0x34;
        private const string Firmware = "1.7.0";

        private readonly ICommunication link;
        private readonly string latitude, longitude;
        private byte palette = 1, nucType = 2, nucInterval = 60, gps = 1, standBy = 2;

        /// <summary>
        /// Opens the port at once, so the program's frames wait in it until Run reads them.
        /// </summary>
        public Camera(string portName, string latitude = "42.6977", string longitude = "23.3219")
        {
            this.latitude = latitude;
            this.longitude = longitude;
            link = new CommunicationRS232(new CommunicationRS232.RS232Comm(portName, BaudRate.BAUDRATE_57600));
            link.Open();
        }

        public static void Main(string[] args)
        {
            Camera camera = args.Length >= 3 ? new Camera(args[0], args[1], args[2]) : new Camera(args[0]);
            Console.WriteLine("Camera stand-in serving on " + args[0]);
            camera.Run(CancellationToken.None);
        }

        public void Run(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    byte[] frame = ReadFrame();
                    if (frame != null)
                    {
                        link.Send(Answer(frame));
                    }
                }
            }
            finally
            {
                link.Close();
            }
        }

        /// <summary>
        /// A frame whose length or checksum is wrong gives null, and so no reply.
        /// </summary>
        private byte[] ReadFrame()
        {
            byte[] handShake = new byte[1];
            if (!link.WaitForHandShake(ref handShake, 100))
            {
                return null;
            }
            try
            {
                byte length = link.Receive(0, 1)[0];
                if (length < 4)
                {
                    return null;
                }
                byte[] frame = ConcatTool.Concat(new byte[] { 0xE6, length }, link.Receive(0, length - 2));
                byte[] body = frame.Take(frame.Length - 1).ToArray();
                return CheckSumEvdebex.CheckSum(body).SequenceEqual(frame) ? frame : null;
            }
            catch (TimeoutException)
            {
                return null;
            }
        }

        private byte[] Answer(byte[] frame)
        {
            byte command = frame[2];
            byte argument = frame.Length > 4 ? frame[3] : (byte)0;

            if (command == EvdebexCmd.statusRequest[2]) return Reply(command, 1);
            if (command == EvdebexCmd.Pallette[2]) return Reply(command, argument == 0 ? palette : palette = argument);
            if (command == EvdebexCmd.NucType[2]) return Reply(command, argument == 0 ? nucType : nucType = argument);
            if (command == EvdebexCmd.SetNucInterval[2]) return Reply(command, nucInterval = argument);
            if (command == EvdebexCmd.GetNucInterval[2]) return Reply(command, nucInterval);
            if (command == EvdebexCmd.GetGpsState[2]) return Reply(command, 0, gps);
            if (command == EvdebexCmd.GetGpsStatus[2]) return Reply(command, 0, 1);
            if (command == EvdebexCmd.Gps_On_RS[2]) return Reply(command, gps = argument);
            if (command == EvdebexCmd.GET_LAT[2]) return Reply(command, Encoding.ASCII.GetBytes(latitude));
            if (command == EvdebexCmd.GET_LNT[2]) return Reply(command, Encoding.ASCII.GetBytes(longitude));
            if (command == EvdebexCmd.GetStandByStatus[2]) return Reply(command, standBy);
            if (command == EvdebexCmd.DeviceStandByOn[2]) return Reply(command, standBy = argument);
            if (command == EvdebexCmd.GetDeviceId[2]) return Reply(command, DeviceId);
            if (command == EvdebexCmd.FirmwareVer[2]) return Reply(command, Encoding.ASCII.GetBytes(Firmware));
            // Power, display, zoom, NUC, disconnect and the rest are acknowledged with their argument.
            return Reply(command, argument);
        }

        private static byte[] Reply(byte command, params byte[] data)
        {
            return CheckSumEvdebex.CheckSum(ConcatTool.Concat(new byte[] { 0xE6, (byte)(data.Length + 4), command }, data));
        }
    }
}
