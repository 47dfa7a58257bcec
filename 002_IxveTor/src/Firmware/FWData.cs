/*
 * Loads firmware images bundled as embedded resources and indexes them by controller. Init parses
 * a JSON array of FirmwareData descriptions and a parallel JSON array of byte arrays, pairs them
 * by position and stores each in a static dictionary keyed by ID. Get and ChecksumValid need Init
 * to have run first and throw KeyNotFoundException for an unknown controller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IxveTor.Communication;
using Newtonsoft.Json;

namespace IxveTor.Firmware
{
	public class FWData
	{
		private const string dataFileName = "fwData";
		private const string infoFileName = "fwInfo";

		private static	FirmwareData[]																			info;
		private static	byte[][]																				data;
		private static	Dictionary<ControllerID, FirmwareData>	versions;

		public static bool Init()
		{
			Assembly										assembly		= Assembly.GetExecutingAssembly();
			// Single throws unless exactly one resource name ends with each suffix.
			string											dataFileName	= assembly.GetManifestResourceNames().Single(str => str.EndsWith(FWData.dataFileName));
			string											infoFileName	= assembly.GetManifestResourceNames().Single(str => str.EndsWith(FWData.infoFileName));

			using (Stream dataStream = assembly.GetManifestResourceStream(dataFileName))
			using (Stream infoStream = assembly.GetManifestResourceStream(infoFileName))
			{
				using (StreamReader dataReader = new StreamReader(dataStream))
				using (StreamReader infoReader = new StreamReader(infoStream))
				{
					info		= (FirmwareData[]) JsonConvert.DeserializeObject(infoReader.ReadToEnd(), typeof(FirmwareData[]));
					data		= (byte[][]) JsonConvert.DeserializeObject(dataReader.ReadToEnd(), typeof(byte[][]));
					versions	= new Dictionary<ControllerID, FirmwareData>();
				}
			}

			// Entry i of info describes image i of data, so both arrays must be in the same order
			// and data at least as long; a repeated ID makes Add throw.
			for (int i = 0; i < info.Length; i++)
			{
				info[i].Size	= data[i].Length;
				info[i].Data	= new byte[info[i].Size];
				Array.Copy(data[i], info[i].Data, data[i].Length);
				versions.Add((ControllerID) info[i].ID, info[i]);
			}
			return true;
		}

		public static bool ChecksumValid(ControllerID id, string checksum)
		{
			return checksum == versions[id].CRC16_10kB || checksum == versions[id].CRC16_20kB;
		}

		public static FirmwareData Get(ControllerID id)
		{
			return versions[id];
		}

	}
}
