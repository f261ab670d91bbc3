/*
 * Holds the app-wide settings and the selected tournament as a singleton, and stores them in an
 * XML file in the application data folder. Load creates a fresh instance and makes it the
 * singleton before reading anything. It then fills fields from the file. A missing file,
 * unreadable XML, absent root or version mismatch leaves the defaults in place. Save writes the
 * same element names that Load queries, including each device's own XML, so the two methods must
 * be changed together.
 */
using System;
using System.IO;
using System.Xml;
using ValneTix.Api.v1;
using ValneTix.Common;
using log4net;

namespace DorsaRen
{
	internal class AppState
	{
		// Version number
		private static readonly Version kConfigFileVersion = new Version(1, 3);

		// XML namespace of the config file
		private const string kNamespaceUrl = "http://www.scoresoft.example";

		// Singleton instance
		private static AppState s_instance = null;

		// Logger
		private static readonly ILog s_log = LogManager.GetLogger(typeof(AppState));

		// Accessors
		public static AppState Instance { get { return s_instance; } }
		public long CurTournID { get { return m_curTournID; } set { m_curTournID = value; } }
		public string CurTournGuid  { get { return m_curTournGuid; } set { m_curTournGuid = value; } }
		public string CurTournName  { get { return m_curTournName; } set { m_curTournName = value; } }
		public string CurTournAuth  { get { return m_curTournAuth; } set { m_curTournAuth = value; } }
		/// <summary>
		/// The setter also copies the value into the device list, and Load sets this flag through
		/// the setter so the copy happens on startup too.
		/// </summary>
		public bool UseFIEIDs { get { return m_useFIEIDs; } set { m_useFIEIDs = value; m_devices.UseFencerFIEIDs = value; } }
		public bool NoUnassignedHello { get { return m_bNoUnassignedHello; } set { m_bNoUnassignedHello = value; } }
		public bool EnableLogging { get { return m_bLogging; } set { m_bLogging = value; } }
		public bool SwapBehavior { get { return m_bSwapBehavior; } set { m_bSwapBehavior = value; } }
		public bool TranslateChars { get { return m_bTranslateChars; } set { m_bTranslateChars = value; } }
		public DeviceList Devices { get { return m_devices; } }

		// Current tournament info
		private long   m_curTournID;
		private string m_curTournName = "";
		private string m_curTournGuid = "";
		private string m_curTournAuth = "";

		// Config variables
		private bool m_useFIEIDs;
		private bool m_bNoUnassignedHello;
		private bool m_bLogging;
		/// <summary>
		/// Swap behavior defaults to on, so it stays true when the file has no SwapBehavior element
		/// or cannot be loaded.
		/// </summary>
		private bool m_bSwapBehavior = true;
		private bool m_bTranslateChars;

		// Device list
		private DeviceList m_devices = new DeviceList();

		/// <summary>
		/// Default constructor
		/// </summary>
		public AppState()
		{
		}


		/// <summary>
		/// Save state to disk
		/// </summary>
		public void Save()
		{
			string filePath = Path.Combine(PathManager.AppDataPath, "DorsaRen.xml");
			XmlTextWriter xmlOut = null;

			try
			{
				// Write the XML
				xmlOut = new XmlTextWriter(filePath, System.Text.Encoding.Default);
				xmlOut.Formatting = Formatting.Indented;
				xmlOut.WriteStartDocument();
				xmlOut.WriteStartElement("DorsaRenData", kNamespaceUrl);
				// Writes "Major.Minor", e.g. "1.3". Load parses this into a Version and requires
				// exact equality, so raising kConfigFileVersion makes older files fall back to
				// defaults.
				xmlOut.WriteAttributeString("version", string.Format("{0}.{1}", kConfigFileVersion.Major, kConfigFileVersion.Minor));

				xmlOut.WriteElementString("CurTournID", m_curTournID.ToString());
				xmlOut.WriteElementString("CurTournName", m_curTournName);
				xmlOut.WriteElementString("CurTournGuid", m_curTournGuid);
				xmlOut.WriteElementString("CurTournAuth", m_curTournAuth);
				xmlOut.WriteElementString("UseFencerFIEIDs", m_useFIEIDs.ToString());
				xmlOut.WriteElementString("NoUnassignedHello", m_bNoUnassignedHello.ToString());
				xmlOut.WriteElementString("Logging", m_bLogging.ToString());
				xmlOut.WriteElementString("SwapBehavior", m_bSwapBehavior.ToString());
				xmlOut.WriteElementString("TranslateChars", m_bTranslateChars.ToString());

				xmlOut.WriteStartElement("DeviceList");
				// Each device writes its own XML here; Load reads these back as
				// DeviceList/ScoringDevice children.
				foreach (ScoringDevice device in m_devices)
					device.Save(xmlOut, true);
				xmlOut.WriteEndElement();

				xmlOut.WriteEndElement();
			}
			catch(Exception ex)
			{
				// The error is only logged and not rethrown, so a caller cannot tell that the save
				// failed; the finally block still closes the writer.
				s_log.WarnFormat("Error saving config file '{0}':\n{1}", filePath, ex.Message);
			}
			finally
			{
				// Close the file
				if (xmlOut != null)
				{
					// Runs after a failure as well, so the file handle is released whatever
					// happened in the try block.
					xmlOut.Flush();
					xmlOut.Close();
				}
			}
		}


		/// <summary>
		/// Load state from disk
		/// </summary>
		public static AppState Load()
		{
			AppState state = new AppState();
			// The singleton is set before any check, so every early return below still leaves
			// Instance pointing at a default state; Instance is null until Load runs.
			s_instance = state;

			// Make sure we have a file to load
			string filePath = Path.Combine(PathManager.AppDataPath, "DorsaRen.xml");
			// A first run with no file returns defaults without logging a warning.
			if (!File.Exists(filePath))
				return state;

			// Load and verify the doc
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(filePath);
			}
			catch(Exception ex)
			{
				s_log.WarnFormat("Error loading config file '{0}':\n{1}", filePath, ex.Message);
				return state;
			}

			// Namespace manager is required for all Xpath methods dealing with XML documents with namespaces defined
			XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
			// The "ft" prefix is local to these queries; it only has to map to the same URL that
			// Save writes as the root namespace.
			nsMgr.AddNamespace("ft", kNamespaceUrl);

			XmlNode rootNode = doc.SelectSingleNode("/ft:DorsaRenData", nsMgr);
			if (rootNode == null)
			{
				s_log.WarnFormat("Error loading config file '{0}': DorsaRenData root node not found", filePath);
				return state;
			}

			// Verify version
			try
			{
				if (rootNode.Attributes == null || rootNode.Attributes["version"] == null)
				{
					s_log.Warn("Error loading config file: Missing version attribute");
					return state;
				}
				Version version = new Version(rootNode.Attributes["version"].Value);
				// For example, a file marked "1.2" does not equal 1.3, so the rest of the file is
				// ignored.
				if (version != kConfigFileVersion)
				{
					s_log.WarnFormat("Error loading config file: Versions differ (want {0}.{1}, found {2}.{3})",
										kConfigFileVersion.Major, kConfigFileVersion.Minor, version.Major, version.Minor);
					return state;
				}
			}
			catch
			{
				// Also catches a malformed version string such as "abc", which makes the Version
				// constructor throw; the same message is logged.
				s_log.Warn("Error loading config file: Missing version attribute");
				return state;
			}

			// Read the element data
			XmlNode node;

			node = rootNode.SelectSingleNode("ft:CurTournID", nsMgr);
			XmlNode nameNode = rootNode.SelectSingleNode("ft:CurTournName", nsMgr);
			if (node != null && nameNode != null)
			{
				long.TryParse(node.InnerText, out long curTournID);
				string curTournName = nameNode.InnerText;
				// ID and name are applied only as a pair. If the ID is 0 or fails to parse
				// (TryParse gives 0), or the name is empty, both keep their defaults. For example,
				// ID "42" with an empty name keeps 0 and "".
				if (curTournID != 0 && !string.IsNullOrEmpty(curTournName))
				{
					state.m_curTournID = curTournID;
					state.m_curTournName = curTournName;
				}
			}

			node = rootNode.SelectSingleNode("ft:CurTournGuid", nsMgr);
			if (node != null)
				state.m_curTournGuid = node.InnerText;

			node = rootNode.SelectSingleNode("ft:CurTournAuth", nsMgr);
			if (node != null)
				state.m_curTournAuth = node.InnerText;

			XmlNodeList nodeList = rootNode.SelectNodes("ft:DeviceList/ft:ScoringDevice", nsMgr);
			if (nodeList != null)
			{
				foreach (XmlNode deviceNode in nodeList)
				{
					// Each device is built against the state being loaded; a null result skips
					// that entry.
					ScoringDevice device = ScoringDevice.Load(state, deviceNode);
					if (device != null)
						state.Devices.AddDevice(device);
				}
			}

			// These flags are read after the devices are added, so the UseFIEIDs setter copies its
			// value into an already populated list. bool.Parse accepts the "True"/"False" text
			// that Save writes; any other text throws out of Load.
			node = rootNode.SelectSingleNode("ft:UseFencerFIEIDs", nsMgr);
			if (node != null)
				state.UseFIEIDs = bool.Parse(node.InnerText);

			node = rootNode.SelectSingleNode("ft:NoUnassignedHello", nsMgr);
			if (node != null)
				state.NoUnassignedHello = bool.Parse(node.InnerText);

			node = rootNode.SelectSingleNode("ft:Logging", nsMgr);
			if (node != null)
				state.EnableLogging = bool.Parse(node.InnerText);

			node = rootNode.SelectSingleNode("ft:SwapBehavior", nsMgr);
			if (node != null)
				state.SwapBehavior = bool.Parse(node.InnerText);

			node = rootNode.SelectSingleNode("ft:TranslateChars", nsMgr);
			if (node != null)
				state.TranslateChars = bool.Parse(node.InnerText);

			return state;
		}
	}
}
