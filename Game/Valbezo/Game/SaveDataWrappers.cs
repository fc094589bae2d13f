/*
 * Wraps one SaveData and gives typed access to its grouped values. The read-only wrapper reads
 * with strict type checks, and the read-write subclass adds setters and a way to replace the
 * wrapped object. UserSettings owns one read-write wrapper and exposes it as the read-only type.
 * Both classes look up a group through GetEnvironnementDict, which creates missing groups, so
 * every read or write works on a dictionary that exists in the SaveData.
 */
using Valbezo;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo.Game
{
    // SaveDataReadOnlyWrapper
	public class SaveDataReadOnlyWrapper
	{
		/// <summary>
		/// Shared with the subclass, whose setter replaces it; the base getter below then returns
		/// the new object too.
		/// </summary>
		protected SaveData _saveData;
		
		public SaveDataReadOnlyWrapper(SaveData data)
		{
			_saveData = data;
		}
		
		/// <summary>
		/// Returns the wrapped object itself, so holders of the read-only type can still change the
		/// data through it.
		/// </summary>
		public SaveData SaveDataObject
		{
			get
			{
				return _saveData;
			}
		}
		
		/// <summary>
		/// Creates and stores an empty group when none exists, so even a read adds that group to
		/// the saved data.
		/// </summary>
		public void GetEnvironnementDict(EEnvDict env, out Dictionary<string, object> dict)
		{
			if(SaveDataObject.Data.ContainsKey(env))
			{
				dict = SaveDataObject.Data[env];
			}
			else
			{
				dict = new Dictionary<string, object>();
				SaveDataObject.Data[env] = dict;
			}
		}

		public override string ToString()
		{
			return _saveData.ToString();
		}

		// Methods
		
		public bool GetStoredValue(EEnvDict env, string key, out string val)
		{
			Dictionary<string, object> dict;
			GetEnvironnementDict(env, out dict);
			object obj;
			bool success = dict.TryGetValue(key, out obj);
			// The type check is exact: a key holding any non-string value reads as missing, with
			// an empty string as the result.
			if(success && obj != null && obj.GetType() == typeof(string))
			{
				val = (string)obj;
				return true;
			}
			else
			{
				val = string.Empty;
				return false;
			}
		}
		public bool GetStoredValue(EEnvDict env, string key, out float val)
		{
            Dictionary<string, object> dict;
            GetEnvironnementDict(env, out dict);
            object obj;
            bool success = dict.TryGetValue(key, out obj);
            // Only a stored float is accepted, so an int stored under the key returns false and 0
            // here, although the int and long getters do convert floats.
            if (success && obj != null && obj.GetType() == typeof(float))
            {
                val = (float)obj;
                return true;
            }
            else
            {
                val = 0f;
                return false;
            }
		}
		
		/// <summary>
		/// Accepts a float floored toward negative infinity, so 2.7 gives 2 and -0.5 gives -1, or
		/// an int. A stored long or any other type returns false and 0.
		/// </summary>
		public bool GetStoredValue(EEnvDict env, string key, out int val)
		{
            Dictionary<string, object> dict;
            GetEnvironnementDict(env, out dict);
            object obj;
            bool success = dict.TryGetValue(key, out obj);
            if (success && obj != null)
            {
                if (obj.GetType() == typeof(float))
                {
                    val = (int)Math.Floor((float)obj);
                    return true;
                }
                else if (obj.GetType() == typeof(int))
                {
                    val = (int)obj;
                    return true;
                }
				else
				{
					val = 0;
					return false;
				}

            }
            else
            {
                val = 0;
                return false;
            }
		}
		/// <summary>
		/// Converts floats and ints the same way as the int getter and also accepts a stored long;
		/// 2.7f gives 2.
		/// </summary>
		public bool GetStoredValue(EEnvDict env, string key, out long val)
		{
            Dictionary<string, object> dict;
            GetEnvironnementDict(env, out dict);
            object obj;
            bool success = dict.TryGetValue(key, out obj);
            if (success && obj != null)
            {
                if (obj.GetType() == typeof(float))
                {
                    val = (long)Math.Floor((float)obj);
                    return true;
                }
                else if (obj.GetType() == typeof(int))
                {
                    val = (long)(int)obj;
                    return true;
                }
                else if (obj.GetType() == typeof(long))
                {
                    val = (long)obj;
                    return true;
                }
				else
				{
					val = 0;
					return false;
				}

            }
            else
            {
                val = 0;
                return false;
            }
		}
		public bool GetStoredValue(EEnvDict env, string key, out bool val)
		{
            Dictionary<string, object> dict;
            GetEnvironnementDict(env, out dict);
            object obj;
            bool success = dict.TryGetValue(key, out obj);
            if (success && obj != null && obj.GetType() == typeof(bool))
            {
                val = (bool)obj;
                return true;
            }
            else
            {
                val = false;
                return false;
            }
		}
        /// <summary>
        /// Returns the raw stored object of whatever type, for callers that inspect the type
        /// themselves.
        /// </summary>
        public bool GetStoredValue(EEnvDict env, string key, out object val)
		{
            Dictionary<string, object> dict;
            GetEnvironnementDict(env, out dict);
            object obj;
            bool success = dict.TryGetValue(key, out obj);
            if (success)
            {
                val = obj;
                return true;
            }
            else
            {
                val = null;
                return false;
            }
		}
	}

	// SaveDataReadWriteWrapper
	public class SaveDataReadWriteWrapper : SaveDataReadOnlyWrapper
	{
        public SaveDataReadWriteWrapper(SaveData data)
            : base(data)
        {
        }

		/// <summary>
		/// Hides the base property with a settable version. The setter lets Load and cloud reloads
		/// swap in a new SaveData while this wrapper, and the UserSettings reference to it, stay
		/// the same.
		/// </summary>
		public new SaveData SaveDataObject
		{
			get
			{
				return _saveData;
			}
			set
			{
				_saveData = value;
			}
		}
		
		// Methods

		private void CheckKeyFormat(string key)
		{
		}

		/// <summary>
		/// Every setter inserts or overwrites whatever type is already under the key. For example,
		/// storing an int over a float makes the float getter return false afterwards.
		/// </summary>
		public void SetStoredValue(EEnvDict env, string key, string val)
		{
			CheckKeyFormat(key);
			Dictionary<string, object> dict;
			GetEnvironnementDict(env, out dict);

			if (dict.ContainsKey(key))
			{
				dict[key] = val;
			}
			else
			{
				dict.Add(key, val);
			}
		}
		
		/// <summary>
		/// Stores a new Vector3Serializable copy rather than the Vector3, so the value can be
		/// serialized; object-typed reads return that Vector3Serializable.
		/// </summary>
		public void SetStoredValue(EEnvDict env, string key, Vector3 val)
		{
			CheckKeyFormat(key);
			
			Vector3Serializable serializableVal = new Vector3Serializable();
			serializableVal.x = val.x;
			serializableVal.y = val.y;
			serializableVal.z = val.z;
			
			Dictionary<string, object> dict;
			GetEnvironnementDict(env, out dict);
			
			if (dict.ContainsKey(key))
			{
				dict[key] = serializableVal;
			}
			else
			{
				dict.Add(key, serializableVal);
			}
		}
		
		public void SetStoredValue(EEnvDict env, string key, float val)
		{
			CheckKeyFormat(key);
			Dictionary<string, object> dict;
			GetEnvironnementDict(env, out dict);
			if (dict.ContainsKey(key))
			{
				dict[key] = val;
			}
			else
			{
				dict.Add(key, val);
			}
		}
		
		public void SetStoredValue(EEnvDict env, string key, int val)
		{
			CheckKeyFormat(key);

			Dictionary<string, object> dict;
			GetEnvironnementDict(env, out dict);
			
			if (dict.ContainsKey(key))
			{
				dict[key] = val;
			}
			else
			{
				dict.Add(key, val);
			}
		}
		public void SetStoredValue(EEnvDict env, string key, long val)
		{
			CheckKeyFormat(key);
			Dictionary<string, object> dict;
			GetEnvironnementDict(env, out dict);
			if (dict.ContainsKey(key))
			{
				dict[key] = val;
			}
			else
			{
				dict.Add(key, val);
			}
		}
		public void SetStoredValue(EEnvDict env, string key, bool val)
		{
			CheckKeyFormat(key);
			Dictionary<string, object> dict;
			GetEnvironnementDict(env, out dict);
			if (dict.ContainsKey(key))
			{
				dict[key] = val;
			}
			else
			{
				dict.Add(key, val);
			}
		}
		/// <summary>
		/// Stores the object as given. Each typed getter accepts it only if its runtime type is one
		/// of the exact types that getter checks.
		/// </summary>
		public void SetStoredValue(EEnvDict env, string key, object val)
		{
			CheckKeyFormat(key);
			Dictionary<string, object> dict;
			GetEnvironnementDict(env, out dict);
			if (dict.ContainsKey(key))
			{
				dict[key] = val;
			}
			else
			{
				dict.Add(key, val);
			}
		}
	}
}
