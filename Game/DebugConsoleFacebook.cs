/*
 * Exercises the social network integration from console commands. Each public method reads a
 * subcommand from args[0] and calls the matching operation on the Facebook singleton, logging what
 * comes back. Graph requests and posts report through callbacks, either the shared
 * completionHandler or inline lambdas that check an error string and a response object
 * independently. The _likes array supplies the ids for the likes request and also for the per-id
 * IsLiked checks made after that request succeeds. Images are posted as PNG bytes, either read
 * from a saved screenshot file or encoded from the screen by the WebScreenShot coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Valbezo;
using Prime31;

public class DebugConsoleFacebook : MonoBehaviour {

	/// <summary>
	/// Variables
	/// </summary>
	#region Variables
	public static string screenshotFilename = "facebookScreenshot.png";

	/// <summary>
	/// These ids are sent with RequestLikes and then checked one by one with IsLiked once the
	/// request reports success, so adding an id here covers both steps.
	/// </summary>
	private readonly string[] _likes = new string[] {
			"152415054821136",
			"141889963483",
			"81174647292",
			"35547436135"
	};
	#endregion
	/// <summary>
	/// Delegates
	/// </summary>
	#region Delegates
	private void completionHandler( string error, object result )
	{
		// The result is logged first, and its key/value pairs are dumped only when its runtime
		// type is exactly Dictionary<string, object>. Error and result are checked independently,
		// so one call can log both.
		ValbezoDebug.Log( "RESULT = " + result );
		
		if( result != null ) {
			ValbezoDebug.Log( "RESULTTYPE = " + result.GetType() );
			
			if( result.GetType() == typeof( Dictionary<string, object> ) ) {
				Dictionary<string, object> dict = (Dictionary<string, object>)result;
				foreach( KeyValuePair<string, object> kvp in dict ) {
					ValbezoDebug.Log( kvp.Key + " = " + kvp.Value );
				}
			}
		}
		
		if( error != null )
			ValbezoDebug.LogError( error );
	}
	#endregion 

	/// BASICS FUNCTIONS
	#region BasicsFunctions
	//init
	public void FacebookInit(params object[] args)
	{
		// Only queries session validity and discards the bool, so no login is started.
		Facebook.Instance.IsSessionValid();
	}		
	
	//session management
	public void FacebookSession(params object[] args)
	{
		string subcommand = args[0].ToString();
		if(subcommand == "Login") {
			Facebook.Instance.Login();
		}
		else if (subcommand == "Logout") {
			Facebook.Instance.Logout();
		}
		else if (subcommand == "IsSessionValid") {
			bool returnBool = Facebook.Instance.IsSessionValid();
			ValbezoDebug.Log("Is session valid?: " + returnBool);
		}
		else if (subcommand == "GetSessionToken") {
			string returnStr = Facebook.Instance.GetAccessToken();
			ValbezoDebug.Log("session token: " + returnStr);
		}
		else if (subcommand == "GetSessionExpirationDate") {
			// The expiration value is a long and is logged raw, without converting it to a date.
			long returnValue = Facebook.Instance.GetExpirationDate();
			ValbezoDebug.Log("session expiration date : " + returnValue);
		}
	}

	//graph request
	public void FacebookGraphRequest(params object[] args)
	{
		// Each subcommand has its own if rather than an else chain; the strings all differ, so at
		// most one branch runs and unknown subcommands do nothing.
		string subcommand = args[0].ToString();
		if (subcommand == "Me") {
			Facebook.Instance.UserInfos("me", completionHandler);
		}

		if (subcommand == "Likes") {
			// The same array is passed as the ids to request and is walked in the callback, so
			// IsLiked is consulted only after the request has reported success.
			Facebook.Instance.RequestLikes(success => {
				if (success) {
					foreach (string like in _likes) {
						ValbezoDebug.Log(like + " : " + Facebook.Instance.IsLiked(like));
					}
				} else {
					ValbezoDebug.LogError("Request likes failed.");
				}
			}, _likes);
		}

		if (subcommand == "GetFriendsInfos") {
			// Requests friends' picture URLs at a size of 75 by 75; the callback only reports
			// success or failure.
			Facebook.Instance.GetAndSaveFriendsPicturesURL(new Vector2(75,75), success => {
				if (success) {
					ValbezoDebug.Log("GetFriendsInfos SUCCESS");
				} else {
					ValbezoDebug.LogError("GetFriendsInfos failed.");
				}
			});
		}

		if (subcommand == "PostMessageWithLink") {
			Facebook.Instance.PostMessageWithLink("Post Message With Link", "http://www.studio.example/wordpress/", "Valbezo Prod", (string error, object obj) => {
			
				if (error != null) {
					ValbezoDebug.Log("PostMessageWithLink Error = " + error);
				}
				if (obj != null) {
					ValbezoDebug.Log("PostMessageWithLink Response = " + obj);
				}
			});
		}

		if (subcommand == "PostMessageWithALinkToAnImage") {
			Facebook.Instance.PostMessageWithLinkAndLinkToImage("Post Message With Link", "http://www.studio.example/wordpress/", "Valbezo Prod", "http://www.studio.example/wordpress/wp-content/uploads/2011/06/Logo-Studio.jpg", "Caption", (string error, object obj) => {

				if (error != null) {
					ValbezoDebug.Log("PostMessageWithALinkToAnImage Error = " + error);
				}
				if (obj != null) {
					ValbezoDebug.Log("PostMessageWithALinkToAnImage Response = " + obj);
				}
			});
		}

		if (subcommand == "UnlockAchievement") {
			Facebook.Instance.UnlockAchievement("01", (string error, object obj) => {

				if (error != null) {
					ValbezoDebug.Log("UnlockAchievement Error = " + error);
				}
				if (obj != null) {
					ValbezoDebug.Log("UnlockAchievement Response = " + obj);
				}
			});
		}

		if (subcommand == "GetFriends") {
			Facebook.Instance.GetFriends((string error, object obj) => {

				if (error != null) {
					ValbezoDebug.Log("GetFriends Error = " + error);
				}
				if (obj != null) {
					ValbezoDebug.Log("GetFriends Response = " + obj);
				}
			});
		}

		if (subcommand == "GetAppAcessToken") {
			Facebook.Instance.GetAppAccessToken("APP ID", "APP SECRET", obj => {

				if (obj != null) {
					ValbezoDebug.Log("GetAppAcessToken Response = " + obj);
				}
			});
		}

		if (subcommand == "PostScore") {
			// Posts the fixed score 1337 for me; the callback logs whatever object comes back,
			// including null.
			Facebook.Instance.PostScore("me", 1337, obj => {
				ValbezoDebug.Log("PostScore Response = " + obj);
			});
		}

		if (subcommand == "GetScores") {
			Facebook.Instance.GetScores ("me", (error, obj) => {

				if (error != null) {
					ValbezoDebug.Log("GetScores Error = " + error);
				}
				if (obj != null) {
					ValbezoDebug.Log("GetScores Response = " + obj);
				}
			});
		}
	}

	public void FacebookWebDialogFeed(params object[] args)
	{
		// args[0] picks the feed variant: a plain dialog, a dialog with fixed link, title, image
		// and caption options, or a direct image post.
		string subcommand = args[ 0 ].ToString();
		// Feed
		if (subcommand == "Post") {
			ValbezoDebug.Log("Facebook.instance.showPostMessageDialog");
			Facebook.Instance.ShowPostMessageDialog();
		}
		else if (subcommand == "Post++") {
			ValbezoDebug.Log("Facebook.instance.showPostMessageDialog");
			Facebook.Instance.ShowPostMessageDialogWithOptions("http://www.studio.example", "Valbezo Productions", "http://prime31.com/assets/images/banners/tweetsBannerLogo.png", "image caption here" );
		}
		else if (subcommand == "PostImage") {
			StartCoroutine(PostScreenshotImage());
		}
	}

	private IEnumerator PostScreenshotImage()
	{
		// The relative name given to CaptureScreenshot is resolved under persistentDataPath.
		// File.ReadAllBytes throws FileNotFoundException if no file exists at that path.
		string screenshotPath = Application.persistentDataPath+"/" + screenshotFilename;
		if (File.Exists(screenshotPath)) {
			File.Delete(screenshotPath);
		}
		//capture screenshot
		Application.CaptureScreenshot(screenshotFilename);
		// The screenshot is written at the end of the frame, so wait until the file exists.
		yield return new WaitForEndOfFrame();
		while (!File.Exists(screenshotPath)) {
			yield return null;
		}
		byte[] imageBytes = File.ReadAllBytes( screenshotPath );
		//post that image
		Facebook.Instance.PostImage( imageBytes, "im an image posted", completionHandler );
	}

	public void FacebookWebDialogAppRequest(params object[] args)
	{
		// The apprequests dialog receives only a message parameter.
		Dictionary<string,object> appReqParams = new Dictionary<string, object>();
		appReqParams.Add( "message", "check out my cool app" );
		Facebook.Instance.ShowDialog( "apprequests", appReqParams );
	}

	private IEnumerator WebScreenShot()
	{
		// Waiting for the end of the frame lets rendering finish before ReadPixels copies the
		// screen; reading earlier can capture an incomplete frame.
		yield return new WaitForEndOfFrame();
		ValbezoDebug.Log("WebScreenShot Fired");
		int width = Screen.width;
		int height = Screen.height;
		// The texture matches the screen size and has no mipmaps, so ReadPixels from origin 0,0
		// fills all of it; for example, a 1280x720 screen gives a 1280x720 RGB24 texture.
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		byte[] bytes = tex.EncodeToPNG();
		ValbezoDebug.Log("WebScreenShot Post Image");
		Facebook.Instance.PostImage( bytes, "im an image posted from WebPlayer", completionHandler );
	}
	#endregion
}
