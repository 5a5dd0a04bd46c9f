/*
 * Reads a pin-to-pin mapping CSV into CsvPin2Pin records exposed through Pin2Pins, loading the
 * whole file in the constructor. The file first goes through CsvFileUtils.ReplaceSemicolonToComma.
 * Then the first line is skipped as a header, and each remaining line becomes one record in file
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PDNAnalyzer.Data
{
    public class CsvPin2Pin
    {
        public string VirtualComponentDesignator { get; set; }
        public string VirtualPinDesignator { get; set; }
        public string ComponentDesignator { get; set; }
        public string PinDesignator { get; set; }
    }

    public class CsvPin2PinResult
    {
        public IEnumerable<CsvPin2Pin> Pin2Pins
        {
            get { return result; }
        }

        private List<CsvPin2Pin> result = new List<CsvPin2Pin>();

        public CsvPin2PinResult(string pin2PinResultFilePath)
        {
            LoadFromFile(pin2PinResultFilePath);
        }

        private void LoadFromFile(string csvFilePath)
        {
            CsvFileUtils.ReplaceSemicolonToComma(csvFilePath);
            var lines = File.ReadAllLines(csvFilePath);

            for (int i = 1; i < lines.Length; i++)
            {
                var info = lines[i].Split(',');
                // A line is kept only if it splits into exactly four fields: virtual component,
                // virtual pin, component and pin. Other lines are dropped without error, including
                // blank ones, which split into a single field.
                if (info.Length == 4)
                {
                    var resultItem = new CsvPin2Pin
                    {
                        VirtualComponentDesignator = info[0],
                        VirtualPinDesignator = info[1],
                        ComponentDesignator = info[2],
                        PinDesignator = info[3]
                    };

                    result.Add(resultItem);
                }
            }
        }
    }
}
