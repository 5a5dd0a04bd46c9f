/*
 * Stores one cache record as JSON: checksums for the board file and config, paths to the ODB, mesh
 * and CSV files, a result string, virtual component templates, and two string maps. SaveToFile
 * writes indented JSON. LoadFromFile gives null when the content fails to read or parse, printing
 * the message to the console. Opening the file sits outside the try, so a missing file still
 * throws to the caller.
 */
using System;
using System.Collections.Generic; // C# 4.0 uses .NET V4
using PDNAnalyzer.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO;

namespace PDNAnalyzer.Data
{
    class ODBCache
    {
        /// <summary>
        /// Every string starts empty and every collection empty but not null, so a fresh cache
        /// serializes without null fields.
        /// </summary>
        public ODBCache()
        {
            BoardFileCheckSum = "";
            ODBFile = "";
            ConfigCheckSum = "";
            MeshFile = "";
            CsvFile = "";
            ResultString = "";
            VirtualComponentss = new List<VirtualComponentTemplate>();
            CorrectTextMap = new Dictionary<string, string>();
            IDNameMap = new Dictionary<string, string>();
        }

        public string BoardFileCheckSum { get; set; }
        public string ODBFile { get; set; }
        public IList<VirtualComponentTemplate> VirtualComponentss { get; set; }
        public Dictionary<string, string> CorrectTextMap { get; set; }
        public Dictionary<string, string> IDNameMap { get; set; }
        public string ConfigCheckSum { get; set; }
        public string MeshFile { get; set; }
        public string CsvFile { get; set; }
        public string ResultString { get; set; }

        public static void SaveToFile(ODBCache odbCache, string filePath)
        {
            string json = JsonConvert.SerializeObject(odbCache, Formatting.Indented, new KeyValuePairConverter());
            File.WriteAllText(filePath, json);
        }

        /// <summary>
        /// On a parse failure the caller gets null, so it has to check the result before use.
        /// </summary>
        public static ODBCache LoadFromFile(string filePath)
        {
            using (StreamReader file = File.OpenText(filePath))
            {
                try
                {
                    string fileString = file.ReadToEnd();
                    return JsonConvert.DeserializeObject<ODBCache>(fileString, new KeyValuePairConverter());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    return null;
                }
            }
        }
    }
}
