/*
 * Runs the system `arp -a` command, captures its standard output and turns each text line that has
 * exactly three whitespace-separated fields into an ArpEntity. GetArpResult starts the process and
 * reads all of its output before closing it. It then hands the text to ParseArpResult, which drops
 * the other lines and maps fields by position: IP, MAC address, type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace BidentifieR100
{
    public class ArpEntity
    {
        public string Ip { get; set; }
        public string MacAddress { get; set; }
        public string Type { get; set; }
    }


    public class ArpHelper
    {
        public List<ArpEntity> GetArpResult()
        {
            ProcessStartInfo info = new ProcessStartInfo("arp", "-a")
            {
                CreateNoWindow=true,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            Process p= Process.Start(info);

            // ReadToEnd blocks until the process closes its output stream, so the whole table is
            // read before parsing.
            string output = p?.StandardOutput.ReadToEnd();
            p?.Close();

            return ParseArpResult(output);
        }

        private List<ArpEntity> ParseArpResult(string output)
        {
            // Splitting only on '\n' leaves a trailing '\r' on each line; the later whitespace
            // split treats it as a separator, so it never reaches a field.
            var outputLines = output
                .Split(new[]{'\n'})
                .Where(l => !string.IsNullOrWhiteSpace(l));

             var entities= outputLines.Select(line =>
                {
                    // A line with leading spaces gives an empty first item from Regex.Split, which
                    // the Where removes; for example, "  a  b  c" becomes ["a", "b", "c"].
                    var items = Regex.Split(line, "\\s+")
                        .Where(i => !string.IsNullOrWhiteSpace(i))
                        .ToList();
                    return items;
                })
                .Where(items => items.Count == 3)
                .Select(items => new ArpEntity
                {
                    Ip = items[0],
                    MacAddress = items[1],
                    Type = items[2]
                });

            return entities.ToList();
        }
    }
}
