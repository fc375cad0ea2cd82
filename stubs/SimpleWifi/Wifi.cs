// Stand-in for the Wi-Fi adapter library (SimpleWifi), which can't be had here: the networks in
// range are read from networks.txt beside the program, one a line: name, password, signal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SimpleWifi
{
    public class Wifi
    {
        public static string ConnectedNetwork { get; internal set; }

        public List<AccessPoint> GetAccessPoints()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "networks.txt");
            if (!File.Exists(file))
            {
                return new List<AccessPoint>();
            }
            return File.ReadAllLines(file)
                .Where(line => !string.IsNullOrWhiteSpace(line))
                .Select(line => line.Split(','))
                .Select(parts => new AccessPoint(parts[0].Trim(), parts[1].Trim(), uint.Parse(parts[2].Trim())))
                .ToList();
        }

        public void Disconnect()
        {
            ConnectedNetwork = null;
        }
    }

    public class AccessPoint
    {
        private readonly string password;

        internal AccessPoint(string name, string password, uint signalStrength)
        {
            Name = name;
            this.password = password;
            SignalStrength = signalStrength;
        }

        public string Name { get; }
        public uint SignalStrength { get; }

        /// <summary>
        /// Joins the network when the password matches.
        /// </summary>
        public bool Connect(AuthRequest request)
        {
            if (request.Password != password)
            {
                return false;
            }
            Wifi.ConnectedNetwork = Name;
            return true;
        }
    }

    public class AuthRequest
    {
        public AuthRequest(AccessPoint accessPoint)
        {
        }

        public string Password { get; set; }
    }
}
