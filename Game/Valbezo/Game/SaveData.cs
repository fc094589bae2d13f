/*
 * Defines SaveData, the serializable container of all save values, holding one string-to-object
 * dictionary per EEnvDict group. It also converts a whole SaveData to and from a byte array
 * through UserSettingsSerialization's stream writer and reader, for places where the save must
 * travel as bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Valbezo.Game
{
	[Serializable]
	public class SaveData {

		public Dictionary<EEnvDict, Dictionary<string, object>> _userData =
			new Dictionary<EEnvDict, Dictionary<string, object>>();

		public Dictionary<EEnvDict, Dictionary<string, object>> Data
		{
			get
			{
				return _userData;
			}
		}

		/// <summary>
		/// Lists each group and its keys with each value's ToString, for logging.
		/// </summary>
		public override string ToString()
		{
			string res = string.Empty;
			res += "Save Content. Count=" + _userData.Count + "\n";
			foreach(EEnvDict k in _userData.Keys)
			{
				Dictionary<string, object> dict = _userData[k];

				res += " Dictionary " + k + "\n";

				foreach(string key in dict.Keys)
				{
					res += "  " + key + ": " + (dict[key] == null ? "null" : dict[key].ToString()) + "\n";
				}
			}
			return res;
		}

		public static SaveData ByteArrayToSaveData(byte[] array)
		{
			SaveData data = new SaveData();
			
			MemoryStream memStream = new MemoryStream(array);
			
			UserSettingsSerialization.ReadObject<SaveData>(ref data, memStream);
			
			memStream.Close();
			
			return data;
		}
		
		public static byte[] SaveDataToByteArray(SaveData state)
		{
			MemoryStream memStream = new MemoryStream();
			
			UserSettingsSerialization.WriteObject<SaveData>(memStream, state);
			
			byte[] result = memStream.ToArray();
			memStream.Close();
			
			return result;
		}

	}
}
