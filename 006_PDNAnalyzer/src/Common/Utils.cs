using EDP;
using PCB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using PDNAnalyzer.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PDNAnalyzer.Source_Code;
using System.Globalization;
using System.Collections;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace PDNAnalyzer.Common
{
    /// <summary>
    /// Native entry points. The declared calling convention and string marshalling must match each
    /// export.
    /// </summary>
    class Utils
    {
        /// <summary>
        /// The path is marshalled as an ANSI string to a cdecl export.
        /// </summary>
        [DllImport("ADCore.dll", EntryPoint = "SignFile", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SignFile([MarshalAs(UnmanagedType.LPStr)] string s);

        /// <summary>
        /// Changes the DLL search path for the whole process, including later DllImport loads.
        /// SetLastError lets callers read the Win32 error after a false return.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern bool SetDllDirectory(string pathName);

        /// <summary>
        /// CharSet.Unicode binds to the wide-character export.
        /// </summary>
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool WritePrivateProfileString(
            string appName,
            string keyName,
            string valueString,
            string fileName);
    }

    public class StringUtils
    {
        public static string ToVoltageString(double voltage)
        {
            return string.Format("{0:0.00}V", voltage);
        }

        public static string ToCurrentString(double current)
        {
            return string.Format("{0:0.00}A", current);
        }

        public static string ToCurrentPinString(double current)
        {
            // Takes amperes and shows milliamperes, for example 0.0125 gives "12.5mA".
            return string.Format("{0:0.0}mA", current * 1000);
        }

        /// <summary>
        /// Each prefix starts at 0.1 of its unit, so the shown number lies between 0.1 and under
        /// 100. For example, 100000 gives "0.10000M", 950 gives "950.00000" and 0.05 gives
        /// "50.00000m". Anything below 1e-19, including 0 and NaN, prints as zero with no prefix.
        /// "K" is upper case, matching the parser below.
        /// </summary>
        public static string DoubleToEngineerString(double val, int fixPointCount = 5)
        {
            double newVal = 0;
            double absVal = Math.Abs(val);
            string unitString;

            if (absVal >= 1e11)
            {
                unitString = "T";
                newVal = val * 1e-12;
            }
            else if (absVal >= 1e8)
            {
                unitString = "G";
                newVal = val * 1e-9;
            }
            else if (absVal >= 1e5) // M
            {
                unitString = "M";
                newVal = val * 1e-6;
            }
            else if (absVal >= 1e3) // K
            {
                unitString = "K";
                newVal = val * 1e-3;
            }
            else if (absVal >= 1e-1)
            {
                unitString = "";
                newVal = val;
            }
            else if (absVal >= 1e-4) //m
            {
                unitString = "m";
                newVal = val * 1e3;
            }
            else if (absVal >= 1e-7)
            {
                unitString = "u";
                newVal = val * 1e6;
            }
            else if (absVal >= 1e-10)
            {
                unitString = "n";
                newVal = val * 1e9;
            }
            else if (absVal >= 1e-13)
            {
                unitString = "p";
                newVal = val * 1e12;
            }
            else if (absVal >= 1e-16)
            {
                unitString = "f";
                newVal = val * 1e15;
            }
            else if (absVal >= 1e-19)
            {
                unitString = "a";
                newVal = val * 1e18;
            }
            else
            {
                unitString = "";
                newVal = 0;
            }

            // The format string such as "F5" is built with invariant digits. The value uses the
            // current culture's decimal separator, as the parsers expect.
            string valString = newVal.ToString("F" + fixPointCount.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
            return string.Format(CultureInfo.CurrentCulture, "{0}{1}", valString, unitString);
        }

        public static string GetCurrentDecimalSeperator()
        {
            var culture = CultureInfo.CurrentCulture;
            return culture.NumberFormat.NumberDecimalSeparator;
        }

        public static bool TryParseIntString(string text, out int result, out string intString)
        {
            // Takes the first signed run of digits anywhere in the text, so "abc-12px" gives
            // "-12". Digits that overflow int still set intString but return false with result 0.
            // text must not be null.
            Regex expr = new Regex(@"([-+]?\d+)");
            if(expr.IsMatch(text))
            {
                intString = expr.Match(text).Groups[1].Value;
                return int.TryParse(intString, out result);
            }
            result = 0;
            intString = "0";     
            return false;
        }

        public static bool TryParseDoubleString(string text, out double result, out string doubleString)
        {
            // Every part is optional, so the leftmost match sits at index 0. The number must begin
            // the text: "1.5V" gives "1.5", while "V1.5" matches empty and returns false. The
            // separator follows the current culture, as double.TryParse does.
            Regex expr = new Regex(@"[-+]?(\d*)(\.\d*)?");
            if(GetCurrentDecimalSeperator() == ",")
            {
                expr = new Regex(@"[-+]?(\d*)(,\d*)?");
            }
            
            if(!string.IsNullOrEmpty(text) && expr.IsMatch(text))
            {
                doubleString = expr.Match(text).Groups[0].Value;
                return double.TryParse(doubleString, out result);
            }
            result = 0;
            doubleString = "0";
            return false;
        }

        public static bool TryParseDoubleUnitString(string text, out double result, out string doubleUnitString)
        {
            // A prefix letter must follow the number, so a bare "5" does not match. Use
            // TryParseDoubleString for that. Letters are case sensitive: "M" is mega and "m" is
            // milli. For example, "2.2K" gives 2200.
            Regex expr = new Regex(@"([-+]?(\d*)(\.\d*)?)([TGMKmunpfa])");
            if (GetCurrentDecimalSeperator() == ",")
            {
                expr = new Regex(@"([-+]?(\d*)(,\d*)?)([TGMKmunpfa])");
            }

            if (!string.IsNullOrEmpty(text) && expr.IsMatch(text))
            {
                doubleUnitString = expr.Match(text).Groups[1].Value;
                string unitval = expr.Match(text).Groups[4].Value;

                // A prefix letter with no number before it, as in "none", is no number.
                if (!double.TryParse(doubleUnitString, out result))
                {
                    doubleUnitString = "0";
                    return false;
                }
                if(unitval == "T")
                {
                    result *= 1e12;
                }
                else if (unitval == "G")
                {
                    result *= 1e9;
                }
                else if(unitval == "M")
                {
                    result *= 1e6;
                }
                else if(unitval == "K")
                {
                    result *= 1e3;
                }
                else if(unitval == "m")
                {
                    result *= 1e-3;
                }
                else if (unitval == "u")
                {
                    result *= 1e-6;
                }
                else if (unitval == "n")
                {
                    result *= 1e-9;
                }
                else if (unitval == "p")
                {
                    result *= 1e-12;
                }
                else if (unitval == "f")
                {
                    result *= 1e-15;
                }
                else if (unitval == "a")
                {
                    result *= 1e-18;
                }

                // The returned text keeps the prefix, for example "2.2K".
                doubleUnitString = doubleUnitString + unitval;
                return true;
            }

            result = 0;
            doubleUnitString = "0";
            return false;
        }

        public static bool ExtractSolverExitCode(string input, out string codeString)
        {
            codeString = "";
            if(string.IsNullOrWhiteSpace(input))
            {
                return false;
            }

            // The greedy ".+" runs to the last quote on the line. "exit code '3'" gives "3".
            Regex expr = new Regex(@"exit code '(.+)'");
            if(expr.IsMatch(input))
            {
                codeString = expr.Match(input).Groups[1].Value;
                return true;
            }

            return false;
        }

        public static bool HasInvalidChars(string text)
        {
            // ReplaceInvalidChars maps exactly these two characters to '_'. Keep both lists the
            // same.
            string invalidChars = " ;";
            if(string.IsNullOrEmpty(text))
            {
                return false;
            }

            return text.Any(c => invalidChars.Contains(c));
        }

        public static string ReplaceInvalidChars(string text)
        {
            // text must not be null.
            string result = text.Replace(' ', '_');
            result = result.Replace(';', '_');

            return result;
        }

        public static bool CheckStringsHasDuplicate(IEnumerable<string> stringList)
        {
            // Uses default ordinal, case-sensitive string equality. An empty sequence gives false.
            var query = stringList.GroupBy(s => s)
                        .Where(g => g.Count() > 1)
                        .Select(g => g.Key);

            return query.Count() > 0;
        }

        /// <summary>
        /// Returns the Base64 of the 16-byte hash (24 characters), not hex. A missing file gives
        /// "".
        /// </summary>
        public static string GetFileMD5(string filename)
        {
            if(!File.Exists(filename))
            {
                return "";
            }

            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(filename))
                {
                    return Convert.ToBase64String(md5.ComputeHash(stream));
                }
            }

        }

    }

    class LoadSaveConfig
    {

        /// <summary>
        /// Returns only the chosen paths and reads nothing. Cancel gives an empty list, never null.
        /// </summary>
        internal static IEnumerable<string> LoadConfigs()
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Multiselect = true;
                openFileDialog.Filter = "*.pidc_config|*.pidc_config";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    return openFileDialog.FileNames;                  
                }
            }

            return new List<string>();
        }

        /// <summary>
        /// A null project gives an empty list without showing a dialog. Each file gets its own
        /// SimulatorManager. Files that fail to load or throw are dropped and the rest still load.
        /// </summary>
        internal static IEnumerable<SimulatorManager> LoadConfigs(IProject project, PCB.IPCB_Board board)
        {
            List<SimulatorManager> simulatorManagerList = new List<SimulatorManager>();
            if(project == null)
            {
                return simulatorManagerList;
            }

            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                string configFilePath = "";

                var projectOption = CSharpPlugin.PDNAnalyzerServerModule.PDNServerOptions.GetProjectOption(project.DM_ProjectFullPath());
                if(projectOption != null)
                {
                    configFilePath = projectOption.DefaultConfigFolder;
                }

                // An empty or stale folder is skipped, leaving the dialog's default start folder.
                if(Directory.Exists(configFilePath))
                {
                    openFileDialog.InitialDirectory = configFilePath;
                }

                openFileDialog.Multiselect = true;
                openFileDialog.Filter = "*.pidc_config|*.pidc_config";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    foreach (string file in openFileDialog.FileNames)
                    {
                        try
                        {                     
                            SimulatorManager simulatorManager = new SimulatorManager(board);
                            if (simulatorManager.LoadFromTemplate(file))
                            {
                                if (projectOption != null)
                                {
                                    // The remembered folder ends as the folder of the last file
                                    // that loaded.
                                    projectOption.DefaultConfigFolder = Path.GetDirectoryName(file);
                                }

                                simulatorManagerList.Add(simulatorManager);
                            }                         
                        }
                        catch (Exception)
                        {
                            
                        }
                    }
                }
            }

            return simulatorManagerList;
        }

        /// <summary>
        /// True only when a file is chosen and loads. Cancel returns false silently. A load failure
        /// or exception shows a message and returns false.
        /// </summary>
        internal static bool LoadPIDCConfig(SimulatorManager simulatorManager)
        {
            try
            {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    string configFolderPath = "";

                    ProjectOptions projectOption = null;
               
                    // load project option.
                    if (simulatorManager.Project != null)
                    {
                        projectOption = CSharpPlugin.PDNAnalyzerServerModule.PDNServerOptions.GetProjectOption(simulatorManager.Project.DM_ProjectFullPath());
                        if(projectOption != null)
                        {
                            configFolderPath = projectOption.DefaultConfigFolder;
                        }                      
                    }

                    // The project's remembered folder wins over the simulator's default folder.
                    if (Directory.Exists(configFolderPath))
                    {
                        openFileDialog.InitialDirectory = configFolderPath;
                    }
                    else if (Directory.Exists(simulatorManager.GetDefaultConfigFolder()))
                    {
                        openFileDialog.InitialDirectory = simulatorManager.GetDefaultConfigFolder();
                    }
                    openFileDialog.Filter = "*.pidc_config|*.pidc_config";
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        if (simulatorManager.LoadFromTemplate(openFileDialog.FileName))
                        {
                            if (projectOption != null)
                            {
                                projectOption.DefaultConfigFolder = Path.GetDirectoryName(openFileDialog.FileName);
                            }
                            return true;
                        }
                        else
                        {
                            MessageBox.Show("Can't load the config file : " + openFileDialog.FileName);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
            return false;
        }

        internal static bool SavePIDCConfig(SimulatorManager simulator)
        {
            try
            {
                using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                {
                    string configFolderPath = "";
                    ProjectOptions projectOption = null;                   

                    // load project option.
                    if (simulator.Project != null)
                    {
                        projectOption = CSharpPlugin.PDNAnalyzerServerModule.PDNServerOptions.GetProjectOption(simulator.Project.DM_ProjectFullPath());
                        if(projectOption != null)
                        {
                            configFolderPath = projectOption.DefaultConfigFolder;
                        }
                    }

                    if (Directory.Exists(configFolderPath))
                    {
                        saveFileDialog.InitialDirectory = configFolderPath;
                    }
                    else if (Directory.Exists(simulator.GetDefaultConfigFolder()))
                    {
                        saveFileDialog.InitialDirectory = simulator.GetDefaultConfigFolder();
                    }

                    saveFileDialog.Filter = "*.pidc_config|*.pidc_config";
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        // The folder is stored before saving. If SaveToTemplate throws, the folder
                        // is still updated and false returns.
                        if (projectOption != null)
                        {
                            projectOption.DefaultConfigFolder = Path.GetDirectoryName(saveFileDialog.FileName);
                        }

                        simulator.SaveToTemplate(saveFileDialog.FileName);
                        return true;
                    }
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
            return false;
        }

    }  
}
