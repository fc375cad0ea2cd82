/*
 * Plain holder pairing a network name with its signal, both as strings.
 */
namespace BidentifieR100
{
    internal class WifiA
    {
        public string Name { get; set; }
        public string Signal { get; set; }
    }
}
