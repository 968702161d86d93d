using ManagedCommon.Utils.Tracing;
using System;
using System.IO;
using System.Windows;

namespace HBUtility
{
    public static class HBUtil
    {
        private const string INI_FILE = "HomeBase.ini";

        /// <summary>
        /// Whether the user is QuickBooks' administrator; when not, and asked to, says so in a message box.
        /// </summary>
        public static bool IsAdmin(bool showMessage, string title, string message)
        {
            // The result is the same whether or not the message is shown.
            bool isAdmin = FEATURESBRIDGE.IsUserHasPermission();
            if (!isAdmin && showMessage)
            {
                MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return isAdmin;
        }

        /// <summary>
        /// Reads a key of HomeBase's INI file beside the assembly; empty when the file, section or key is missing.
        /// </summary>
        public static string IniReadValue(string section, string key)
        {
            try
            {
                // The file is resolved beside this assembly, not the working directory.
                string path = Path.Combine(Path.GetDirectoryName(typeof(HBUtil).Assembly.Location), INI_FILE);
                if (!File.Exists(path))
                {
                    return string.Empty;
                }

                // Lines before the first header never match, and each header resets the flag, so a
                // key counts only under the latest matching section.
                bool inSection = false;
                foreach (string rawLine in File.ReadAllLines(path))
                {
                    string line = rawLine.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                        continue;
                    }

                    int equals = line.IndexOf('=');
                    // A line with no '=' or starting with '=' is skipped; names compare
                    // case-insensitively and the first match wins.
                    if (inSection && equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(equals + 1).Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                // Read errors give the same empty result as a missing file or key.
                TraceMessage.Error("Reading " + INI_FILE + " failed: " + ex.Message);
            }
            return string.Empty;
        }
    }
}
