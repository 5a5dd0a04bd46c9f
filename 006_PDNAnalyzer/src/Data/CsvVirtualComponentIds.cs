/*
 * Reads a CSV pairing component designators with IDs into CsvVCompIDItem records exposed through
 * VirtualCompIDs. The constructor passes the file through CsvFileUtils.ReplaceSemicolonToComma and
 * skips the first line as a header. Each later line with exactly two comma-separated fields
 * becomes a record in file order, and any other line, including a blank one, is dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PDNAnalyzer.Data
{
    public class CsvVCompIDItem
    {
        public string ComponentDesignator { get; set; }
        public string ID { get; set; }
    }

    public class CsvVirtualComponentIds
    {
        public IEnumerable<CsvVCompIDItem> VirtualCompIDs
        {
            get { return result; }
        }

        private List<CsvVCompIDItem> result = new List<CsvVCompIDItem>();

        public CsvVirtualComponentIds(string virtualCompIdsCsvResultFilePath)
        {
            LoadFromFile(virtualCompIdsCsvResultFilePath);
        }

        private void LoadFromFile(string csvFilePath)
        {
            CsvFileUtils.ReplaceSemicolonToComma(csvFilePath);
            var lines = File.ReadAllLines(csvFilePath);

            for (int i = 1; i < lines.Length; i++)
            {
                var info = lines[i].Split(',');
                if (info.Length == 2)
                {
                    var resultItem = new CsvVCompIDItem
                    {
                        ComponentDesignator = info[0],
                        ID = info[1]
                    };

                    result.Add(resultItem);
                }
            }
        }
    }
}
