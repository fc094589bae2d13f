/*
 * Contract for a platform bridge to the native Facebook SDK, covering initialization, login and
 * logout, the session token and its expiry, permission requests, dialogs and Graph requests.
 * Permission and Graph requests take an int id, and GetRequestResult takes the same kind of id, so
 * a caller pairs each request with its result through that id.
 */

using System.Collections.Generic;

using UnityEngine;

/************************
	Facebook driver - the one mastering the native plugin
*************************/ 
interface FacebookDriver {

	void Initialize();

	void RequestNewReadPermissions(string[] permissions, int id);
	void RequestNewPublishPermissions(string[] permissions,int id);
	bool IsSessionValid();
	string GetAccessToken();

	long GetExpirationDate();
	
	void Login();
	void Logout();

	void ShowDialog(string dialogType, Dictionary<string, object> parameters);
	void GraphRequest(string graphPath, string httpMethod, Dictionary<string, object> parameters, int id);
	string GetRequestResult(int id);
}
