/*
 * Reads a comma-separated voltage and current report into VoltCurrentItem rows, then answers
 * per-component queries: total and largest supply current and lowest load voltage. LoadFromFile
 * has to run before the queries; until it does, each query returns 0. A file that uses semicolons
 * is converted to commas in memory and written back to disk before parsing. The first two lines
 * are skipped, only rows with exactly eight columns are kept, and a row with an empty first column
 * takes the component name of the row above it.
 */
using System;
using System.Collections.Generic; // C# 4.0 uses .NET V4
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PDNAnalyzer.Data
{
    class CsvResult
    {
        public IList<VoltCurrentItem> VoltCurrentResults { get; set; }

        public void LoadFromFile(string csvFilePath)
        {
            VoltCurrentResults = new List<VoltCurrentItem>();

            string[] lines = File.ReadAllLines(csvFilePath);

            // One semicolon anywhere is enough to switch every semicolon on every line to a comma.
            bool isSemicolon = lines.Any(x => x.Contains(';'));
            if (isSemicolon)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i] = lines[i].Replace(';', ',');
                }
                try
                {
                    // A failed write-back is ignored, and parsing goes on from the converted lines
                    // held in memory.
                    File.WriteAllLines(csvFilePath, lines);
                }
                catch (Exception)
                {
                }
            }

            if (lines.Length > 2)
            {
                string compName = "";
                for (int i = 2; i < lines.Length; i++)
                {
                    string[] cols = lines[i].Split(',');
                    
                    // Rows whose column count is not eight are dropped silently; the eighth column
                    // (index 7) is not read.
                    if (cols.Length == 8)
                    {
                        // Carry-forward example: a row "U1,..." followed by ",..." gives both
                        // items the DeviceType U1.
                        if (!String.IsNullOrEmpty(cols[0]))
                        {
                            compName = cols[0];
                        }
                        VoltCurrentItem voltCurrentItem = new VoltCurrentItem()
                        {
                            DeviceType = compName,
                            PowerPin = cols[1],
                            GroundPin = cols[2],
                            Voltage = cols[3],
                            DropOnPower = cols[4],
                            DropOnGround = cols[5],
                            Current = cols[6]
                        };
                        VoltCurrentResults.Add(voltCurrentItem);
                    }
                }
            }
        }

        public double GetPowerTotalCurrent(string compName)
        {
            if (VoltCurrentResults == null)
            {
                return 0.0;
            }
            double sum = 0;
            foreach (VoltCurrentItem item in VoltCurrentResults)
            {
                // Matching goes through GetCompName and ignores case, so "u1" and "U1" select the
                // same rows.
                if (item.GetCompName().Equals(compName, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (item.IsPowerSupply())
                    {
                        sum += item.GetCurrentValue();
                    }
                }
            }

            return sum;
        }

        public double GetPowerMaxCurrent(string compName)
        {
            if (VoltCurrentResults == null)
            {
                return 0.0;
            }
            // Starts at 0, so the result is 0 both when nothing matches and when every matching
            // current is zero or negative.
            double maxValue = 0.0;
            foreach (VoltCurrentItem item in VoltCurrentResults)
            {
                if (item.GetCompName().Equals(compName, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (item.IsPowerSupply())
                    {
                        if (item.GetCurrentValue() > maxValue)
                        {
                            maxValue = item.GetCurrentValue();
                        }
                    }
                }
            }

            return maxValue;
        }

        public double GetLoadMinVoltage(string compName)
        {
            if (VoltCurrentResults == null)
            {
                return 0.0;
            }
            // MaxValue works as a sentinel for "no load row matched"; the check below turns it
            // into 0, so a result of 0 can also mean no match.
            double minVoltage = double.MaxValue;
            foreach (VoltCurrentItem item in VoltCurrentResults)
            {
                if (item.GetCompName().Equals(compName, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (!item.IsPowerSupply())
                    {
                        if (item.GetVoltageValue() < minVoltage)
                        {
                            minVoltage = item.GetVoltageValue();
                        }
                    }
                }
            }

            if (minVoltage == double.MaxValue)
            {
                return 0.0;
            }

            return minVoltage;
        }
    }
}
