// Stand-in for the remote prefs service: the values are kept in a local file beside the
// program, so saved data survives a restart of the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace PluginAgents
{
    public static class RemotePrefsAgent
    {
        /// <summary>The file the prefs are kept in.</summary>
        private static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "remoteprefs.txt");

        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        /// <summary>Writes the values to the file.</summary>
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>Forgets the values in memory, as a new run of the program would.</summary>
        public static void Reload()
        {
            values = null;
        }
    }
}
