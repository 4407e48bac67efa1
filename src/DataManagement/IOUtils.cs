using System;
using System.IO;

namespace DataManagement
{
    /// <summary>
    /// Where the game keeps its files.
    /// </summary>
    public static class IOUtils
    {
        /// <summary>
        /// The game's data folder, ending in '/'.
        /// </summary>
        public static string DataPath
        {
            get { return AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/') + "/Data/"; }
        }

        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
