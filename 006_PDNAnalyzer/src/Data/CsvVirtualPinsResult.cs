/*
 * Reads a virtual pin result CSV into CsvVirtualPinResultItem records exposed through
 * VirtualPinsResult. Each record extends CsvPinResultItem with an RPin value. The constructor
 * passes the file through CsvFileUtils.ReplaceSemicolonToComma, then skips the first line as a
 * header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PDNAnalyzer.Data
{
    public class CsvVirtualPinResultItem : CsvPinResultItem
    {
        public double RPin { get; set; }
    }

    public class CsvVirtualPinsResult
    {
        public IEnumerable<CsvVirtualPinResultItem> VirtualPinsResult
        {
            get { return result; }
        }

        private List<CsvVirtualPinResultItem> result = new List<CsvVirtualPinResultItem>();

        public CsvVirtualPinsResult(string virtualPinsCsvResultFilePath)
        {
            LoadFromFile(virtualPinsCsvResultFilePath);
        }

        private void LoadFromFile(string csvFilePath)
        {
            CsvFileUtils.ReplaceSemicolonToComma(csvFilePath);
            var lines = File.ReadAllLines(csvFilePath);

            for (int i = 1; i < lines.Length; i++)
            {
                var info = lines[i].Split(',');
                if (info.Length == 5)
                {
                    var resultItem = new CsvVirtualPinResultItem
                    {
                        ComponentDesignator = info[0],
                        PinDesignator = info[1],
                        Voltage = Convert.ToDouble(info[2], CultureInfo.InvariantCulture),
                        Current = Convert.ToDouble(info[3], CultureInfo.InvariantCulture),
                        RPin = Convert.ToDouble(info[4], CultureInfo.InvariantCulture)
                    };

                    result.Add(resultItem);
                }
            }
        }
    }
}
