/*
 * Wraps an ICommunication channel with two helpers. Connect opens the channel and reports success
 * as a bool. SendAndReceive requires an opened channel, sends a byte request, then lets an
 * IReceive read the reply into outBytes. Send failures, open errors and receive timeouts return
 * false, while null arguments or a closed channel throw.
 */
using BidentifieR100;
using EvdebexSDK.Communication;
using System;

public static class SendReceive
{
    public static bool Connect(ICommunication communication)
    {
        if (communication == null)
        {
            return false;
        }

        try
        {
            communication.Open();
            return true;
            
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    public static bool SendAndReceive(ICommunication communication, IReceive receive, byte[] inBytes, out byte[] outBytes)
    {
        // Set first because out parameters must be assigned on every path; the receiver may still
        // fill it through ref before returning false.
        outBytes = null;
        if (communication == null)
        {
            throw new ArgumentNullException("communication");
        }
        if (inBytes == null)
        {
            throw new ArgumentNullException("inBytes");
        }

        if (!communication.IsOpened())
        {
            throw new System.Exception("The system is not connected");
        }
   
        // A failed send returns false without attempting to receive.
        if (!communication.Send(inBytes))
        {
            return false;
        }
        
        try
        {
            if (receive.Receive(communication, ref outBytes))
            {
                return true;
                
            }

        }
        catch (TimeoutException ex)
        {
            // Only TimeoutException becomes false; any other exception from Receive reaches the
            // caller.
            return false;
        }
        return false;
    }
    
}
