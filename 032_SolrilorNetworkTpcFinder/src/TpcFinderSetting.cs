/*
 * Holds the finder's user settings in one static TpcFinderSetting that XmlSerializer reads from
 * and writes to a file in the application data folder. LoadSetting replaces the whole object and
 * keeps the current one on any failure, while SaveSetting overwrites the file and ignores only
 * IOException. SearchAddress feeds the network search's target list.
 */
using System;
using System.Collections.Generic;
using Solrilor.Utils;
using System.Xml.Serialization;
using System.IO;

namespace Solrilor.NetworkTpcFinder {
	public class Setting {

		[XmlRoot("TpcFinderSetting")]
		public class TpcFinderSetting {
			/// <summary>
			/// These public fields are what XmlSerializer writes, so renaming one changes the file
			/// format.
			/// </summary>
			public List<IPNamePair> IpName = new List<IPNamePair>();			
			public bool multiSelect = true;
			public String ManualAddress = "127.0.0.1:10010";
			/// <summary>
			/// Addresses the device search asks; empty means loopback, the limited broadcast and
			/// the broadcast address of each network adapter.
			/// </summary>
			public List<String> SearchAddress = new List<String>();
		}
		[Serializable]
		public class IPNamePair {
			public string DeviceName;
			public string DeviceAddress;
			public String DeviceMac = "";
		}

		private static TpcFinderSetting settings = new TpcFinderSetting();
		public static TpcFinderSetting Settings {
			get { return settings; }
			set { settings = value; }
		}

		/// <summary>
		/// Creates the data folder first so SaveSetting can create the file in it.
		/// </summary>
		private static string GetSettingFilename() {
			string path = ApplicationInfo.ApplicationDataPath;
			if (!System.IO.Directory.Exists(path)) {
				System.IO.Directory.CreateDirectory(path);
			}
			return Path.Combine(path, FinderEnvironment.SettingFile);
		}

		public static void LoadSetting() {
			try {
				XmlSerializer serializer = new XmlSerializer(typeof(TpcFinderSetting));
				using (Stream stream = new FileStream(GetSettingFilename(), FileMode.Open)) {
					// The serializer builds a new object, so an element missing from the file
					// leaves that field at its initializer's value.
					Setting.Settings = (TpcFinderSetting)serializer.Deserialize(stream);
				}
			} catch (Exception) {
				/* Ignore */
			}
		}

		public static void SaveSetting() {
			try {
				XmlSerializer serializer = new XmlSerializer(typeof(TpcFinderSetting));
				using (Stream stream = new FileStream(GetSettingFilename(), FileMode.Create)) {
					serializer.Serialize(stream, settings);
				}
			} catch (IOException) {
				/* Ignore */
			}
		}

		public static bool MultiSelect {
			get { return settings.multiSelect; }
			set { settings.multiSelect = value; }
		}
	}
}
