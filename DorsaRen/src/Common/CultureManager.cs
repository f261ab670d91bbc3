using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace ValneTix.Common
{
    public static class CultureManager
    {
        /// <summary>
        /// The language of the program's own resources (en-US), then each culture that has a
        /// satellite resource assembly beside the program.
        /// </summary>
        public static IEnumerable<CultureInfo> GetAvailableCultures()
        {
            List<CultureInfo> cultures = new List<CultureInfo> { new CultureInfo("en-US") };
            Assembly assembly = typeof(CultureManager).Assembly;
            string satellite = assembly.GetName().Name + ".resources.dll";
            foreach (string dir in Directory.GetDirectories(Path.GetDirectoryName(assembly.Location)))
            {
                if (File.Exists(Path.Combine(dir, satellite)))
                    cultures.Add(new CultureInfo(Path.GetFileName(dir)));
            }
            return cultures;
        }

        public static CultureInfo CurrentCulture => Thread.CurrentThread.CurrentUICulture;
    }
}
