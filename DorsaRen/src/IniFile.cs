/*
 * Reads, edits and writes INI-style text as an ordered list of named sections, each holding
 * ordered key/value pairs. Load parses lines into sections and keeps comment lines as pseudo-keys
 * starting with ';', so Save and ToString can write them back in their original place. Lookups
 * return "" for a missing section or key, and SetValue creates either on demand. CompareFiles
 * reports whether another instance's values differ from this one's.
 */
using ValneTix.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DorsaRen
{
	class IniFile
	{
		/// <summary>
		/// Keeps pairs in insertion order, so saving reproduces the loaded order. SetValue is the
		/// only way pairs are added, and it never adds a second pair with the same key, which the
		/// SingleOrDefault lookups rely on.
		/// </summary>
		private class IniSection
		{
			private List<WritableTuple<string, string>> m_values = new List<WritableTuple<string, string>>();

			public IniSection(string name)
			{
				Name = name;
			}

			public string Name { get; private set; }
			public IEnumerable<string> Keys
			{
				get
				{
					// ToList returns a snapshot, so callers looping over keys are not affected by
					// later SetValue calls.
					return m_values.Select(v => v.Item1).ToList();
				}
			}

			public string GetValue(string key)
			{
				WritableTuple<string, string> val = m_values.SingleOrDefault(v => v.Item1 == key);
				return (val != null) ? val.Item2 : "";
			}

			public void SetValue(string key, string val)
			{
				WritableTuple<string, string> tuple = m_values.SingleOrDefault(v => v.Item1 == key);
				if (tuple == null)
				{
					tuple = new WritableTuple<string, string>(key, val);
					m_values.Add(tuple);
				}
				else
				{
					tuple.Item2 = val;
				}
			}
		}

		private static ILog s_log = LogManager.GetLogger(typeof(IniFile));

		private List<IniSection> m_sections = new List<IniSection>();

		/// <summary>
		/// With bWaitForOpen true, any IOException other than a missing file or directory makes the
		/// loop read again straight away until it succeeds; with false it returns false. A missing
		/// file or directory is rethrown. Sections are appended to any already loaded, and
		/// FirstOrDefault lookups find the earlier ones first.
		/// </summary>
		public bool Load(string fname, bool bWaitForOpen)
		{
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
			sw.Start();

			string[] lines = null;
			while (lines == null)
			{
				try
				{
					lines = File.ReadAllLines(fname, System.Text.Encoding.Default);
				}
				catch (IOException e)
				{
					s_log.Error("Error loading " + fname, e);
					if (e is FileNotFoundException ||
					    e is DirectoryNotFoundException)
						throw;
					else if (!bWaitForOpen)
					{
						sw.Stop();
						return false;
					}
				}
			}

			int nCommentID = 0;
			IniSection curSec = null;
			foreach (string line in lines)
			{
				// A header such as "[Main]" becomes section "Main" by dropping its first and last
				// characters. Lines before the first header are ignored.
				if (line.StartsWith("[", StringComparison.Ordinal))
				{
					curSec = new IniSection(line.Substring(1, line.Length - 2));
					m_sections.Add(curSec);
				}
				else if (curSec != null)
				{
					if (line.StartsWith(";", StringComparison.Ordinal))
					{
						// Comments get keys ";0", ";1" and so on, numbered across the whole file,
						// so the keys stay unique and Save writes each line back unchanged.
						curSec.SetValue(";" + nCommentID.ToString(), line);
						nCommentID++;
					}
					else
					{
						// Only lines with exactly one '=' are kept: "a=b" sets a to b, while
						// "a=b=c", blank lines and lines without '=' are dropped. Neither side is
						// trimmed.
						string[] kv = line.Split(new char[]{'='});
						if ((kv.Length == 2))
							curSec.SetValue(kv[0], kv[1]);
					}
				}
			}
			sw.Stop();
			s_log.DebugFormat("Loaded {0}: {1} ms", fname, sw.ElapsedMilliseconds);
			return true;
		}

		public bool Save(string fname)
		{
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
			sw.Start();

			List<string> lines = new List<string>();
			foreach (IniSection sec in m_sections)
			{
				lines.Add("[" + sec.Name + "]");
				foreach (string key in sec.Keys)
				{
					if (key.StartsWith(";", StringComparison.Ordinal))
						lines.Add(sec.GetValue(key));
					else
						lines.Add(key + "=" + sec.GetValue(key));
				}
			}

			// Try writing up to 100 times
			int tryCount;
			// The attempts follow each other without a pause. tryCount reaches 100 only if every
			// write threw, and that is what the return value tests.
			for (tryCount = 0; tryCount < 100; tryCount++)
			{
				try
				{
					File.WriteAllLines(fname, lines, System.Text.Encoding.Default);
					break;
				}
				catch (IOException ioe)
				{
					s_log.ErrorFormat("Error writing {0}, try #{1}: {2}", fname, tryCount + 1, ioe.Message);
				}
			}

			sw.Stop();
			s_log.DebugFormat("Saved {0}: {1} ms in {2} tries", fname, sw.ElapsedMilliseconds, tryCount + 1);
			return tryCount < 100;
		}

		public string GetValue(string secName, string key)
		{
			IniSection sec = m_sections.FirstOrDefault(s => s.Name == secName);
			return (sec != null) ? sec.GetValue(key) : "";
		}

		public void SetValue(string secName, string key, string val)
		{
			IniSection sec = m_sections.FirstOrDefault(s => s.Name == secName);
			if (sec == null)
			{
				sec = new IniSection(secName);
				m_sections.Add(sec);
			}
			sec.SetValue(key, val);
		}

		/// <summary>
		/// Returns true when the two differ, judged only from other's side. The scan stops at a
		/// section of other that is missing here, or at a non-ignored key of other whose value
		/// differs here; a key absent here reads as "". Keys and sections that exist only in this
		/// instance are not checked.
		/// </summary>
		public bool CompareFiles(IniFile other, string[] ignoreKeys)
		{
			foreach (IniSection otherSec in other.m_sections)
			{
				IniSection curSec = m_sections.FirstOrDefault(s => s.Name == otherSec.Name);
				if (curSec == null)
					return true;

				foreach (string key in otherSec.Keys)
				{
					if (ignoreKeys != null && ignoreKeys.Contains(key))
						continue;

					string otherVal = otherSec.GetValue(key);
					string curVal = curSec.GetValue(key);
					if (otherVal != curVal)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds the same text Save writes, with one line per section header, comment and pair.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (IniSection sec in m_sections)
			{
				sb.AppendLine($"[{sec.Name}]");
				foreach (string key in sec.Keys)
				{
					if (key.StartsWith(";"))
						sb.AppendLine(sec.GetValue(key));
					else
						sb.AppendLine(key + "=" + sec.GetValue(key));
				}
			}
			return sb.ToString();
		}
	}
}
