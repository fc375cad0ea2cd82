/*
 * Data shapes for the JSON configuration: a Config holds one Router with SSID and password, plus a
 * list of Devices, each with host name, IP and MAC strings.
 */
using System.Collections.Generic;

namespace JSON
{
    public class Config
    {
        public Config() { }
        public Router Router { get; set; }
        public List<Devices> Devices { get; set; }
    }

    public class Router
    {
        public string SSID { get; set; }
        public string Password { get; set; }

        public Router() { }
    }

    public class Devices
    {
        public string HostName { get; set; }        
        public string IP_Address { get; set; }
        public string MAC_Address { get; set; }

        public Devices() { }
    }
}
