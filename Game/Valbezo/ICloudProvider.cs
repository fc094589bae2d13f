/*
 * Cloud save contract whose save, load and resolve calls all report through callbacks. A result
 * arrives as an EValbezoCloudError; a conflict arrives as two read-only save wrappers plus an
 * AConflictIdentity. ResolveConflict takes the chosen SaveData and that identity, and it can
 * itself report another conflict.
 */
using System;

using Valbezo.Game;

namespace Valbezo
{
	internal interface ICloudProvider
	{
		// Initialization
		void Initialize();
		
		// Drivers API
		void Save(SaveData state, System.Action<EValbezoCloudError> onStateSaved, System.Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onStateConflict);
		void GetDistantSave(Action<EValbezoCloudError, SaveDataReadOnlyWrapper> onStateLoaded, System.Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onStateConflict);
		void ResolveConflict(SaveData resolvedState, AConflictIdentity versionToken, System.Action<EValbezoCloudError> onStateSaved, System.Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onStateConflict);
	}
}
