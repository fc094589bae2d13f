/*
 * Initializes a game center from its config through a callback, and reports sign-in.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	interface IUserGameCenter
	{
		void Initialize(IUserGameCenterConfig	config, Action<EUserGameCenterResult> completionCallback);
		bool IsSignedIn();
	}
}
