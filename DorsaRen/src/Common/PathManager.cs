using System;
using System.IO;

namespace ValneTix.Common
{
    public static class PathManager
    {
        private static string s_appDataPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValneTix", "DorsaRen");

        /// <summary>
        /// Folder of the program's data (config, preferences, logs); created when asked for. The
        /// log4net config names the same folder through AppDataPatternConverter.
        /// </summary>
        public static string AppDataPath
        {
            get
            {
                Directory.CreateDirectory(s_appDataPath);
                return s_appDataPath;
            }
            set { s_appDataPath = value; }
        }
    }
}
