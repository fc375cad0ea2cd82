/*
 * Reads device replies from an ICommunication link, with one IReceive implementation per reply
 * framing. Each Receive first waits for a handshake byte. It then polls BytesToRead in 5 ms steps
 * until a header is buffered, takes the frame length from that header, polls again until the body
 * is buffered, and reads the body. Each polling loop gives up after 101 sleeps, about half a
 * second, and returns false with receivedBytes untouched; an exception also yields false. The
 * classes differ in header size, in where the length sits, and in whether the acknowledge and
 * header bytes are kept in the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvdebexSDK.Communication;

namespace BidentifieR100.Interfaces
{
    /// <summary>
    /// Frame: one length byte that counts the whole returned frame, acknowledge byte included,
    /// followed by length minus two payload bytes.
    /// </summary>
    internal class ReceiveERCV2 : IReceive
    {
        public bool Receive(ICommunication communication, ref byte[] receivedBytes)
        {
            bool retVal;
            try
            {
                // Whatever WaitForHandShake leaves in this one-byte array becomes byte 0 of the
                // result.
                byte[] acknowledge = new byte[1];
                communication.WaitForHandShake(ref acknowledge, 500);
                byte[] header = new byte[2];

                // Waits up to 101 sleeps of 5 ms for at least one buffered byte before reading.
                int waitCount = 100;
                while (communication.BytesToRead < 1)
                {
                    Thread.Sleep(5);
                    waitCount--;
                    if (waitCount < 0)
                    {
                        return false;
                    }
                }

                int readCount = 100;
                // header starts zeroed, so the loop runs at least once. It reads single bytes and
                // drops any value of 0, 1 or 2, taking the first byte above 2 as the length,
                // because a length of 2 or less would leave no payload to read.
                while (header[0] <= 2)
                {
                    header = communication.Receive(0, 1);
                    Thread.Sleep(5);
                    readCount--;
                    if (readCount < 0)
                    {
                        return false;
                    }
                }

                int dataWaitCount = 100;
                // For a length byte of 10, this waits until 8 payload bytes are buffered.
                while (communication.BytesToRead < header[0] - 2)
                {
                    Thread.Sleep(5);
                    dataWaitCount--;
                    if (dataWaitCount < 0)
                    {
                        return false;
                    }
                }

                // Result layout for length 10: acknowledge, the byte 10, then the 8 payload bytes,
                // 10 bytes in all.
                byte[] reply = communication.Receive(0, header[0] - 2);
                receivedBytes = new byte[header[0]];
                receivedBytes[0] = acknowledge[0];
                receivedBytes[1] = header[0];
                Array.Copy(reply, 0, receivedBytes, 2, header[0] - 2);
                retVal = true;
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }
    }

    /// <summary>
    /// Gives the same result layout as ReceiveERCV2, but the length is simply the first byte read,
    /// whatever its value.
    /// </summary>
    public class ReceiveText : IReceive
    {
        public ReceiveText()
        {
        }

        /// <summary>
        /// Big-endian two-byte value: {0x01, 0x2C} gives 300. An empty array, or any length other
        /// than two, gives -1. The cast to short makes a first byte of 0x80 or more come out
        /// negative.
        /// </summary>
        private short hexToInt(byte[] data)
        {
            short retVal = -1;

            if (data.Length == 0)
            {
                retVal = -1;
            }
            else if (data.Length != 2)
            {
                retVal = retVal;
            }
            else
            {
                retVal = (short)(data[0] << 8 | data[1]);
            }
            return retVal;
        }

        public bool Receive(ICommunication communication, ref byte[] receivedBytes)
        {
            bool retVal;
            try
            {
                byte[] acknowledge = new byte[1];
                communication.WaitForHandShake(ref acknowledge, 500);
                List<byte> headerData = new List<byte>();

                int waitCount = 100;
                // Waits until two bytes are buffered, although the loop below consumes only one of
                // them as the length.
                while (communication.BytesToRead < 2)
                {
                    Thread.Sleep(5);
                    waitCount--;
                    if (waitCount < 0)
                    {
                        return false;
                    }
                }

                int readCount = 100;
                // Runs once, appending the single length byte.
                while (headerData.Count < 1)
                {
                    headerData.Add(communication.Receive(0, 1)[0]);
                    Thread.Sleep(5);
                    readCount--;
                    if (readCount < 0)
                    {
                        return false;
                    }
                }

                // A first byte of 0x0C gives 12: the method waits for 10 more bytes and returns 12
                // bytes in all.
                short payloadLength = headerData.ToArray()[0];

                int dataWaitCount = 100;
                while (communication.BytesToRead < payloadLength - 2)
                {
                    Thread.Sleep(5);
                    dataWaitCount--;
                    if (dataWaitCount < 0)
                    {
                        return false;
                    }
                }

                byte[] reply = communication.Receive(0, payloadLength - 2);
                receivedBytes = new byte[payloadLength];
                receivedBytes[0] = acknowledge[0];
                receivedBytes[1] = headerData[0];

                Array.Copy(reply, 0, receivedBytes, 2, payloadLength - 2);
                retVal = true;

            }
            catch
            {
                retVal = false;
            }

            return retVal;
        }
    }

    /// <summary>
    /// Frame: seven header bytes with a big-endian body length at offsets 3 and 4, then the body.
    /// Only the body is returned, without the acknowledge or header bytes.
    /// </summary>
    internal class RecieveImage : IReceive
    {
        /// <summary>
        /// Joins a, m and b, in that order, into one new array.
        /// </summary>
        private static byte[] Concat(byte[] a, byte[] m, byte[] b)
        {
            byte[] c = new byte[a.Length + b.Length + m.Length];
            System.Buffer.BlockCopy(a, 0, c, 0, a.Length);
            System.Buffer.BlockCopy(m, 0, c, a.Length, m.Length);
            System.Buffer.BlockCopy(b, 0, c, a.Length + m.Length, b.Length);
            return c;
        }

        public RecieveImage()
        {
        }

        /// <summary>
        /// Same rule as ReceiveText.hexToInt but returns an int, so {0xFF, 0xFF} gives 65535 rather
        /// than a negative value.
        /// </summary>
        private int hexToInt(byte[] data)
        {
            int retVal = -1;

            if (data.Length == 0)
            {
                retVal = -1;
            }
            else if (data.Length != 2)
            {
                retVal = retVal;
            }
            else
            {
                retVal = data[0] << 8 | data[1];
            }
            return retVal;
        }

        public bool Receive(ICommunication communication, ref byte[] receivedBytes)
        {
            // Assigned on the shared communication object before the wait and not restored
            // afterwards.
            communication.HandShake = 0x6e;
            bool retVal;
            try
            {
                byte[] acknowledge = new byte[1];
                communication.WaitForHandShake(ref acknowledge, 500);
                List<byte> headerData = new List<byte>();

                int waitCount = 100;
                // Waits for the whole seven-byte header to be buffered before reading any of it.
                while (communication.BytesToRead < 7)
                {
                    Thread.Sleep(5);
                    waitCount--;
                    if (waitCount < 0)
                    {
                        return false;
                    }
                }

                int readCount = 100;
                // Reads one byte per pass with a 5 ms pause; seven passes fill the header.
                while (headerData.Count < 7)
                {
                    headerData.Add(communication.Receive(0, 1)[0]);
                    Thread.Sleep(5);
                    readCount--;
                    if (readCount < 0)
                    {
                        return false;
                    }
                }

                byte[] tower = headerData.ToArray();
                byte[] length = new byte[2];
                // Header offsets 3 and 4 hold the body length, high byte first: bytes 0x01 0x2C
                // mean 300.
                Array.Copy(tower, 3, length, 0, 2);                
                int inputLength = hexToInt(length);

                int dataWaitCount = 100;
                // Waits until length + 2 bytes are buffered, which is 302 for a length of 300.
                while (communication.BytesToRead < inputLength + 2)
                {
                    Thread.Sleep(5);
                    dataWaitCount--;
                    if (dataWaitCount < 0)
                    {
                        return false;
                    }
                }

                // Reads and returns exactly inputLength bytes.
                receivedBytes = communication.Receive(0, inputLength);
                retVal = true;

            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }
    }

    /// <summary>
    /// Same steps and layout as ReceiveERCV2: the first byte above 2 is the total length, and the
    /// result is the acknowledge byte, the length byte and the payload.
    /// </summary>
    internal class ReceiveOp : IReceive
    {
        public bool Receive(ICommunication communication, ref byte[] receivedBytes)
        {
            bool retVal;
            try
            {
                byte[] acknowledge = new byte[1];
                communication.WaitForHandShake(ref acknowledge, 500);
                byte[] header = new byte[2];

                int waitCount = 100;
                while (communication.BytesToRead < 1)
                {
                    Thread.Sleep(5);
                    waitCount--;
                    if (waitCount < 0)
                    {
                        return false;
                    }
                }

                int readCount = 100;
                while (header[0] <= 2)
                {
                    header = communication.Receive(0, 1);
                    Thread.Sleep(5);
                    readCount--;
                    if (readCount < 0)
                    {
                        return false;
                    }
                }

                int dataWaitCount = 100;
                while (communication.BytesToRead < header[0] - 2)
                {
                    Thread.Sleep(5);
                    dataWaitCount--;
                    if (dataWaitCount < 0)
                    {
                        return false;
                    }
                }

                byte[] reply = communication.Receive(0, header[0] - 2);
                receivedBytes = new byte[header[0]];
                receivedBytes[0] = acknowledge[0];
                receivedBytes[1] = header[0];
                Array.Copy(reply, 0, receivedBytes, 2, header[0] - 2);
                retVal = true;
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }
    }

    /// <summary>
    /// Same header handling as RecieveImage, but it reads length + 2 body bytes and returns the
    /// acknowledge byte, the seven header bytes and the body joined together.
    /// </summary>
    public class ReceiveFlir : IReceive
    {
        /// <summary>
        /// Joins a, m and b, in that order, into one new array.
        /// </summary>
        private static byte[] Concat(byte[] a, byte[] m, byte[] b)
        {
            byte[] c = new byte[a.Length + b.Length + m.Length];
            System.Buffer.BlockCopy(a, 0, c, 0, a.Length);
            System.Buffer.BlockCopy(m, 0, c, a.Length, m.Length);
            System.Buffer.BlockCopy(b, 0, c, a.Length + m.Length, b.Length);
            return c;
        }

        public ReceiveFlir()
        {
        }

        private int hexToInt(byte[] data)
        {
            int retVal = -1;

            if (data.Length == 0)
            {
                retVal = -1;
            }
            else if (data.Length != 2)
            {
                retVal = retVal;
            }
            else
            {
                retVal = data[0] << 8 | data[1];
            }
            return retVal;
        }

        public bool Receive(ICommunication communication, ref byte[] receivedBytes)
        {
            // Uses the same handshake value as RecieveImage.
            communication.HandShake = 0x6e;
            bool retVal;
            try
            {
                byte[] acknowledge = new byte[1];
                communication.WaitForHandShake(ref acknowledge, 500);
                List<byte> headerData = new List<byte>();

                int waitCount = 100;
                while (communication.BytesToRead < 7)
                {
                    Thread.Sleep(5);
                    waitCount--;
                    if (waitCount < 0)
                    {
                        return false;
                    }
                }

                int readCount = 100;
                while (headerData.Count < 7)
                {
                    headerData.Add(communication.Receive(0, 1)[0]);
                    Thread.Sleep(5);
                    readCount--;
                    if (readCount < 0)
                    {
                        return false;
                    }
                }

                byte[] tower = headerData.ToArray();
                byte[] length = new byte[2];
                Array.Copy(tower, 3, length, 0, 2);
                int inputLength = hexToInt(length);

                int dataWaitCount = 100;
                while (communication.BytesToRead < inputLength + 2)
                {
                    Thread.Sleep(5);
                    dataWaitCount--;
                    if (dataWaitCount < 0)
                    {
                        return false;
                    }
                }

                byte[] bodyData = communication.Receive(0, inputLength + 2);

                // For a length of 300 the result is 1 + 7 + 302 = 310 bytes.
                receivedBytes = Concat(acknowledge, tower, bodyData);

                retVal = true;

            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }
    }

    /// <summary>
    /// Frame: two header bytes, the first being the total length of the returned frame, acknowledge
    /// byte included.
    /// </summary>
    public class ReceiveOX : IReceive
    {
        private static byte[] Concat(byte[] a, byte[] m, byte[] b)
        {
            byte[] c = new byte[a.Length + b.Length + m.Length];
            System.Buffer.BlockCopy(a, 0, c, 0, a.Length);
            System.Buffer.BlockCopy(m, 0, c, a.Length, m.Length);
            System.Buffer.BlockCopy(b, 0, c, a.Length + m.Length, b.Length);
            return c;
        }

        private short hexToInt(byte[] data)
        {
            short retVal = -1;

            if (data.Length == 0)
            {
                retVal = -1;
            }
            else if (data.Length != 2)
            {
                retVal = retVal;
            }
            else
            {
                retVal = (short)(data[0] << 8 | data[1]);
            }
            return retVal;
        }
        public bool Receive(ICommunication communication, ref byte[] receivedBytes)
        {
            // Uses a different handshake value from RecieveImage and ReceiveFlir.
            communication.HandShake = 0xe6;
            bool retVal;
            try
            {
                byte[] acknowledge = new byte[1];
                communication.WaitForHandShake(ref acknowledge, 500);
                List<byte> headerData = new List<byte>();

                int waitCount = 100;
                while (communication.BytesToRead < 2)
                {
                    Thread.Sleep(5);
                    waitCount--;
                    if (waitCount < 0)
                    {
                        return false;
                    }
                }

                int readCount = 100;
                // Reads exactly the two header bytes, one per pass.
                while (headerData.Count < 2)
                {
                    headerData.Add(communication.Receive(0, 1)[0]);
                    Thread.Sleep(5);
                    readCount--;
                    if (readCount < 0)
                    {
                        return false;
                    }
                }

                byte[] helpArray = new byte[2];
                byte[] tower = headerData.ToArray();
                // The first header byte goes into the low half of a zeroed two-byte array, so
                // hexToInt yields 0 to 255; for example, 0x0C gives 12.
                Array.Copy(tower, 0, helpArray, 1, 1);
                short inputLength = hexToInt(helpArray);

                int dataWaitCount = 100;
                // The body is the length minus 3, since the acknowledge byte and the two header
                // bytes make up the rest; a length of 12 waits for 9 body bytes.
                while (communication.BytesToRead < inputLength - 3)
                {
                    Thread.Sleep(5);
                    dataWaitCount--;
                    if (dataWaitCount < 0)
                    {
                        return false;
                    }
                }

                byte[] bodyData = communication.Receive(0, inputLength - 3);
                // The result is the acknowledge byte, both header bytes, then the body: 12 bytes
                // in the example.
                receivedBytes = Concat(acknowledge, tower, bodyData);
                retVal = true;
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }
    }
}
