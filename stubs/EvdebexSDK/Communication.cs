// Stand-in for the serial link of the camera maker's SDK (EvdebexSDK), which can't be had:
// only the members the program calls, over System.IO.Ports.SerialPort (8N1).
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace EvdebexSDK.Communication
{
    public enum BaudRate
    {
        BAUDRATE_57600 = 57600
    }

    public interface ICommunication
    {
        void Open();
        void Close();
        bool IsOpened();
        bool Send(byte[] data);
        /// <summary>
        /// Reads count bytes into a new buffer, starting at offset; throws TimeoutException when
        /// they don't come.
        /// </summary>
        byte[] Receive(int offset, int count);
        int BytesToRead { get; }
        byte HandShake { get; set; }
        /// <summary>
        /// Reads until a byte equals HandShake or the time is up; the last byte read is left in
        /// acknowledge[0].
        /// </summary>
        bool WaitForHandShake(ref byte[] acknowledge, int timeout);
    }

    public class CommunicationRS232 : ICommunication
    {
        public class RS232Comm
        {
            public RS232Comm(string portName, BaudRate baudRate)
            {
                PortName = portName;
                BaudRate = baudRate;
            }

            public string PortName { get; }
            public BaudRate BaudRate { get; set; }
        }

        private readonly SerialPort port;

        public CommunicationRS232(RS232Comm config)
        {
            port = new SerialPort(config.PortName, (int)config.BaudRate, Parity.None, 8, StopBits.One)
            {
                ReadTimeout = 500,
                WriteTimeout = 500
            };
        }

        public static BaudRate ConvertBaudRateFromIntToInt(int baudRate)
        {
            return (BaudRate)baudRate;
        }

        public byte HandShake { get; set; } = 0xE6;

        public int BytesToRead => port.BytesToRead;

        public void Open()
        {
            port.Open();
        }

        public void Close()
        {
            port.Close();
        }

        public bool IsOpened()
        {
            return port.IsOpen;
        }

        public bool Send(byte[] data)
        {
            try
            {
                port.Write(data, 0, data.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public byte[] Receive(int offset, int count)
        {
            byte[] buffer = new byte[offset + count];
            int read = 0;
            while (read < count)
            {
                read += port.Read(buffer, offset + read, count - read);
            }
            return buffer;
        }

        public bool WaitForHandShake(ref byte[] acknowledge, int timeout)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < timeout)
            {
                if (port.BytesToRead > 0)
                {
                    acknowledge[0] = (byte)port.ReadByte();
                    if (acknowledge[0] == HandShake)
                    {
                        return true;
                    }
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
            return false;
        }
    }
}
