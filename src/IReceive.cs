/*
 * Contract for reading one device reply frame into a byte array.
 */
using EvdebexSDK.Communication;

namespace BidentifieR100
{
    public interface IReceive
    {
        bool Receive(ICommunication communication, ref byte[] receivedBytes);
    }
}
