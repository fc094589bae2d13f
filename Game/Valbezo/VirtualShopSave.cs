/*
 * Holds hypothetical save values, grouped by environment and then by entry name, each tagged as
 * int, float or bool. Shop rules can be tested as if these values were saved. Setters create the
 * environment group on first use and overwrite any earlier entry with the same name, whatever its
 * type. Getters return true only when the entry exists with the requested type. A missing entry
 * returns false with a zero value and no log, while an entry of another type also logs an error.
 */
using System.Collections.Generic;
using Valbezo.Game;

namespace Valbezo
{
	public class VirtualShopSave
	{
        /// <summary>
        /// Tag stored in each entry, so the getters can check the kind before they cast.
        /// </summary>
        private enum EBaseSaveElementType
        {
            E_BASE_SAVE_ELEMENT_TYPE_INT,
            E_BASE_SAVE_ELEMENT_TYPE_FLOAT,
            E_BASE_SAVE_ELEMENT_TYPE_BOOL,
        }

		/// <summary>
		/// Base of the three value holders; each subclass passes its own tag, which cannot change
		/// afterwards.
		/// </summary>
		private abstract class BaseSaveEntry
		{
            private VirtualShopSave.EBaseSaveElementType _eType;

			public VirtualShopSave.EBaseSaveElementType EType
            {
                get
                {
                    return _eType;
                }
            }

			public BaseSaveEntry(VirtualShopSave.EBaseSaveElementType eType)
			{
				_eType = eType;
			}
		}

		private class IntSaveEntry : VirtualShopSave.BaseSaveEntry
		{
			public int intValue;

			public IntSaveEntry(int val) : base(VirtualShopSave.EBaseSaveElementType.E_BASE_SAVE_ELEMENT_TYPE_INT)
			{
				intValue = val;
			}
		}

		private class FloatSaveEntry : VirtualShopSave.BaseSaveEntry
		{
			public float floatValue;

			public FloatSaveEntry(float val) : base(VirtualShopSave.EBaseSaveElementType.E_BASE_SAVE_ELEMENT_TYPE_FLOAT)
			{
				floatValue = val;
			}
		}

		private class BoolSaveEntry : VirtualShopSave.BaseSaveEntry
		{
			public bool boolValue;

			public BoolSaveEntry(bool val) : base(VirtualShopSave.EBaseSaveElementType.E_BASE_SAVE_ELEMENT_TYPE_BOOL)
			{
				boolValue = val;
			}
		}

        /// <summary>
        /// The outer key is the environment and the inner key is the entry name; inner dictionaries
        /// exist only for environments that have been set.
        /// </summary>
        private Dictionary<EEnvDict, Dictionary<string, VirtualShopSave.BaseSaveEntry>> _virtualSave;

        public VirtualShopSave()
        {
            _virtualSave = new Dictionary<EEnvDict, Dictionary<string, VirtualShopSave.BaseSaveEntry>>();
        }

		public bool GetEntry(EEnvDict env, string entryName, out int entryValue)
		{
			// An unknown environment and an unknown name both lead to the silent false below.
			if (_virtualSave.ContainsKey(env) && _virtualSave[env].ContainsKey(entryName))
			{
				if (_virtualSave[env][entryName].EType == VirtualShopSave.EBaseSaveElementType.E_BASE_SAVE_ELEMENT_TYPE_INT)
				{
					// Only IntSaveEntry passes the INT tag, so the cast yields that subclass here.
					entryValue = (_virtualSave[env][entryName] as IntSaveEntry).intValue;
					return true;
				}
				else
				{
					// For example, SetEntry(env, "x", 2f) followed by this getter logs, then
					// returns false with 0. GameplayDependency then falls back to the real stored
					// value.
					Valbezo.ValbezoDebug.LogError("[Shop] The save entry " + env + ":" + entryName + " exists in the virtual save but it is not an integer. It is " + _virtualSave[env][entryName].EType);
				}
			}
			// The out value is set on every failing path, as C# requires.
			entryValue = 0;
			return false;
		}

        public bool GetEntry(EEnvDict env, string entryName, out float entryValue)
        {
            if (_virtualSave.ContainsKey(env) && _virtualSave[env].ContainsKey(entryName))
            {
                // Mirrors the int getter: a missing entry gives 0f silently and a wrong type logs.
                if (_virtualSave[env][entryName].EType == VirtualShopSave.EBaseSaveElementType.E_BASE_SAVE_ELEMENT_TYPE_FLOAT)
                {
                    entryValue = (_virtualSave[env][entryName] as FloatSaveEntry).floatValue;
                    return true;
                }
                else
                {
                    Valbezo.ValbezoDebug.LogError("[Shop] The save entry " + env + ":" + entryName + " exists in the virtual save but it is not a float. It is " + _virtualSave[env][entryName].EType);
                }
            }
            entryValue = 0f;
            return false;
        }

        public bool GetEntry(EEnvDict env, string entryName, out bool entryValue)
        {
            if (_virtualSave.ContainsKey(env) && _virtualSave[env].ContainsKey(entryName))
            {
                // Mirrors the int getter: a missing entry gives false silently and a wrong type
                // logs.
                if (_virtualSave[env][entryName].EType == VirtualShopSave.EBaseSaveElementType.E_BASE_SAVE_ELEMENT_TYPE_BOOL)
                {
                    entryValue = (_virtualSave[env][entryName] as BoolSaveEntry).boolValue;
                    return true;
                }
                else
                {
                    Valbezo.ValbezoDebug.LogError("[Shop] The save entry " + env + ":" + entryName + " exists in the virtual save but it is not a boolean. It is " + _virtualSave[env][entryName].EType);
                }
            }
            entryValue = false;
            return false;
        }

        public void SetEntry(EEnvDict env, string entryName, int entryValue)
        {
            if (!_virtualSave.ContainsKey(env))
            {
                Dictionary<string, VirtualShopSave.BaseSaveEntry> dictionary = new Dictionary<string, VirtualShopSave.BaseSaveEntry>();
                _virtualSave.Add(env, dictionary);
            }
            // The indexer replaces any entry with this name, so setting "x" to 1 and then to true
            // leaves a bool.
            _virtualSave[env][entryName] = new VirtualShopSave.IntSaveEntry(entryValue);
        }

        public void SetEntry(EEnvDict env, string entryName, float entryValue)
        {
            if (!_virtualSave.ContainsKey(env))
            {
                Dictionary<string, VirtualShopSave.BaseSaveEntry> dictionary = new Dictionary<string, VirtualShopSave.BaseSaveEntry>();
                _virtualSave.Add(env, dictionary);
            }
            // Replaces any entry with this name, whatever its type, with a float entry.
            _virtualSave[env][entryName] = new VirtualShopSave.FloatSaveEntry(entryValue);
        }

        public void SetEntry(EEnvDict env, string entryName, bool entryValue)
        {
            if (!_virtualSave.ContainsKey(env))
            {
                Dictionary<string, VirtualShopSave.BaseSaveEntry> dictionary = new Dictionary<string, VirtualShopSave.BaseSaveEntry>();
                _virtualSave.Add(env, dictionary);
            }
            // Replaces any entry with this name, whatever its type, with a bool entry.
            _virtualSave[env][entryName] = new VirtualShopSave.BoolSaveEntry(entryValue);
        }
	}
}
