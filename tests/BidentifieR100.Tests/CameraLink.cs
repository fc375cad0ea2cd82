using Device;
using EvdebexSDK.Communication;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using RS232Comm = EvdebexSDK.Communication.CommunicationRS232.RS232Comm;

namespace BidentifieR100.Tests
{
    /// <summary>
    /// A serial pair from socat with the camera stand-in on one end and the program's link, joined
    /// as UsbConnecting joins it, on the other.
    /// </summary>
    public sealed class CameraLink : IDisposable
    {
        private readonly Process socat;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private readonly Task camera;

        public ICommunication Communication { get; }
        public bool Connected { get; }

        public CameraLink()
        {
            string folder = Directory.CreateTempSubdirectory("camera").FullName;
            string cameraPort = Path.Combine(folder, "ttyCam");
            string appPort = Path.Combine(folder, "ttyApp");
            socat = Process.Start("socat", $"-d pty,raw,echo=0,link={cameraPort} pty,raw,echo=0,link={appPort}");
            for (int i = 0; i < 100 && !(File.Exists(cameraPort) && File.Exists(appPort)); i++)
            {
                Thread.Sleep(50);
            }

            Camera device = new Camera(cameraPort);
            // A thread of its own, so that it answers at once and not when the pool has a thread free.
            camera = Task.Factory.StartNew(() => device.Run(stop.Token), TaskCreationOptions.LongRunning);

            RS232Comm rs232Config = new RS232Comm(appPort, CommunicationRS232.ConvertBaudRateFromIntToInt(57600));
            Communication = new CommunicationRS232(rs232Config);
            Connected = SendReceive.Connect(Communication);
        }

        public void Dispose()
        {
            Communication.Close();
            stop.Cancel();
            camera.Wait();
            socat.Kill();
        }
    }
}
