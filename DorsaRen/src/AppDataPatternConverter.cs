using System;
using System.IO;
using log4net.Util;

namespace DorsaRen
{
	/// <summary>
	/// log4net pattern converter that expands to the machine-wide CommonApplicationData folder, so
	/// log paths can be set in config without hard-coding a per-machine location.
	/// </summary>
	public class AppDataPatternConverter : PatternConverter
	{
		/// <summary>
		/// Write the common ApplicationData folder path to the output
		/// </summary>
		/// <param name="writer">The <see cref="TextWriter"/> to write to.</param>
		/// <param name="state">null, state is not set</param>
		protected override void Convert(TextWriter writer, object state)
		{
			writer.Write(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
		}
	}
}
