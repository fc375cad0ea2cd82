/*
 * Loads and saves a Config as JSON text in a file using Json.NET; Write produces indented output
 * and replaces whatever the file held.
 */
using Newtonsoft.Json;
using System.IO;

namespace JSON
{
    public class Configurator
    {
        public Config Read(string path)
        {
            return JsonConvert.DeserializeObject<Config>(File.ReadAllText(path));
        }
        public void Write(string path, Config config)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented));
        }
    }
}
