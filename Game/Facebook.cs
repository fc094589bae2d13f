/*
 * Wraps a native social-network driver behind one lazily created instance that exposes login
 * state, graph calls, posting, friend data, likes and share dialogs. Every graph call gets an
 * integer id whose callback is stored until the manager component raises a success or failure
 * event for that id; the raw result is then parsed as JSON and handed back. A graph call identical
 * to one still in flight is held back and re-sent once that call answers. Actions marked with a
 * permissions attribute first go through ManagePermissions. It asks the driver for missing read
 * and then publish permissions, and holds back overlapping asks the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Valbezo;
using MiniJSON;
using UnityEngine;

public class Facebook
{
    /// <summary>
    /// Starts true and is cleared in the constructor when no driver can be created; every public
    /// entry point checks it before touching _driver.
    /// </summary>
    private bool _enabled = true;
    /// <summary>
    /// Refreshed from the driver when the manager raises its pre-login event and blanked by Logout;
    /// the graph methods read the driver's token directly instead.
    /// </summary>
    private string _accessToken;
    /// <summary>
    /// Set only by GetAppAccessToken, and PostScore refuses to run while it is still null.
    /// </summary>
    private string _appAccessToken;
    private bool _connected;
    /// <summary>
    /// Permission names known to be granted, filled from the me/permissions answer and by
    /// successful permission requests; GetMissingPermissions compares against it.
    /// </summary>
    private List<string> _permissions = new List<string>();
    /// <summary>
    /// Page ids the user is a fan of, rebuilt by each RequestLikes run and read by IsLiked.
    /// </summary>
    private List<string> _likes;
    /// <summary>
    /// Maps a request id to its pending callback; an entry is removed as soon as it has been
    /// invoked once.
    /// </summary>
    private Dictionary<int, Action<string, object>> _requestsCallback = new Dictionary<int, Action<string, object>>();
    /// <summary>
    /// Next id handed out by registerRequest, starting at zero.
    /// </summary>
    private int _requestId;
    /// <summary>
    /// Friend id to picture URL, replaced by a new dictionary at the start of each
    /// GetAndSaveFriendsPicturesURL load.
    /// </summary>
    private Dictionary<string, string> _friendsPictures = new Dictionary<string, string>();
    /// <summary>
    /// Friend id to a small map holding "name" and "gender", replaced at the start of each
    /// GetAndSaveFriendsInfos load.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> _friendsInfos = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// Graph calls that matched a call already in flight; they are held here without reaching the
    /// driver until NewRequestArrival re-sends them.
    /// </summary>
    private List<WaitingGraphRequest> _stackRequests = new List<WaitingGraphRequest>();
    /// <summary>
    /// Graph calls sent to the driver and not yet answered, used to spot duplicates.
    /// </summary>
    private List<WaitingGraphRequest> _pendingRequests = new List<WaitingGraphRequest>();
    /// <summary>
    /// Permission asks that overlap an ask already shown to the user, retried by
    /// NewPermissionsArrived.
    /// </summary>
    private List<WaitingPermission> _permissionStack = new List<WaitingPermission>();
    /// <summary>
    /// Permission asks currently being put to the user; any shared permission name makes a later
    /// ask wait in _permissionStack.
    /// </summary>
    private List<WaitingPermission> _permissionApprovalList = new List<WaitingPermission>();
    #region MonoBehaviours and instance
    /// <summary>
    /// Host object for the FacebookCoroutiner component, which runs the WWW coroutines because this
    /// class is not a MonoBehaviour.
    /// </summary>
    private GameObject _coroutinerGameObject;
    private static FacebookManager _gameObject = null;
    private static Facebook _instance;
    private FacebookDriver _driver;
    /// <summary>
    /// Shared counter that gives each WaitingPermission a rising id, used only in the log line when
    /// an ask is stacked.
    /// </summary>
    private static int Count;

    /// <summary>
    /// Private so that instances come only from Instance, which also calls Initialize right after
    /// construction.
    /// </summary>
    private Facebook()
    {
        if (_enabled)
        {
            GameObject fob = new GameObject("FacebookManager");
            _gameObject = fob.AddComponent<FacebookManager>();
            
            // A driver is created only when the platform bridge reports the plugin as enabled;
            // otherwise _driver stays null and the next line disables everything.
            if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.facebook"))
                _driver = new FacebookAndroid();
            
            // Keeps _enabled true only if it was already true and a driver now exists.
            _enabled &= _driver != null;
        }
        if (!_enabled)
        {
            ValbezoDebug.Log("Facebook has been disabled or is not available on this platform.");
            _driver = null;
        }
        // Created whether or not the driver exists, so the coroutine-based friend loaders still
        // have a host.
        _coroutinerGameObject = new GameObject();
        _coroutinerGameObject.AddComponent<FacebookCoroutiner>();
        // Subscribed on static events of FacebookManager, so these handlers belong to the single
        // instance this constructor builds. RequestSuccess and RequestFailed are how every
        // registered callback is finally invoked.
        FacebookManager.preLoginSucceededEvent += () => { _accessToken = GetAccessToken(); };
        FacebookManager.customRequestReceivedEvent += RequestSuccess;
        FacebookManager.customRequestFailedEvent += RequestFailed;
    }

    /// <summary>
    /// Gives code in the same assembly direct access to the driver, bypassing the _enabled checks;
    /// it is null when disabled.
    /// </summary>
    internal FacebookDriver Driver
    {
        get { return _driver; }
    }

    /// <summary>
    /// Returns the live dictionary, so a caller holding it across a new picture load keeps the
    /// replaced, older one.
    /// </summary>
    public Dictionary<string, string> FriendsPictures
    {
        get { return _friendsPictures; }
    }

    public Dictionary<string, Dictionary<string, string>> FriendsInfos
    {
        get { return _friendsInfos; }
    }

    /// <summary>
    /// The live list, not a copy; GetMissingPermissions and IsPermissionAvailable both read it.
    /// </summary>
    public List<string> Permissions
    {
        get
        {
            return _permissions;
        }
    }

    public static FacebookManager gameObject
    {
        get { return _gameObject; }
    }

    /// <summary>
    /// The first access builds the object and then initializes the driver; this is not guarded
    /// against concurrent first access.
    /// </summary>
    public static Facebook Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Facebook();
                _instance.Initialize();
            }
            return _instance;
        }
    }

    #endregion

    #region General Methods

    /// <summary>
    /// <c>IsEnabled</c> checks if Facebook has been correctly enabled.
    /// Facebook will be disabled if no driver is available for the platform
    /// or if the plugin is not enabled.
    /// </summary>
    public bool IsEnabled()
    {
        return _enabled;
    }

    public bool IsConnected()
    {
        return _connected;
    }

    /// <summary>
    /// Marks the connection as established; nothing in this class sets it otherwise or clears it,
    /// Logout included.
    /// </summary>
    public void ValidateConnection()
    {
        _connected = true;
    }

    /// <summary>
    /// Must run after the constructor has chosen the driver, which the Instance getter guarantees.
    /// </summary>
    protected void Initialize()
    {
        if (_enabled)
            _driver.Initialize();
        else
            ValbezoDebug.LogWarning("[Facebook][Initialize] Could not find Facebook Driver or Facebook has been disabled.");
    }

    #endregion

    #region Session Management

    /// <summary>
    ///  <c>IsSessionValid</c> checks the session status.
    ///  returns a <c>Boolean</c>, indicating if a valid session exists.
    ///  Returns false if Facebook has not been enabled
    /// </summary>
    public bool IsSessionValid()
    {
        // Defaults to false so a disabled instance reports no session instead of touching the null
        // driver.
        bool sessionStatus = false;
        if (_enabled)
            sessionStatus = _driver.IsSessionValid();
        else
            ValbezoDebug.LogWarning("[Facebook][IsSessionValid] Could not find Facebook Driver or Facebook has been disabled.");

        return sessionStatus;
    }

    /// <summary>
    ///  <c>GetAccessToken</c> returns the access token.
    ///  returns a <c>String</c> empty string if Facebook has not been enabled
    /// </summary>
    public string GetAccessToken()
    {
        string token = string.Empty;
        if (_enabled)
            token = _driver.GetAccessToken();
        else
            ValbezoDebug.LogWarning("[Facebook][GetAccessToken] Could not find Facebook Driver or Facebook has been disabled.");

        return token;
    }

    /// <summary>
    ///  <c>GetExpirationDate</c> returns the expiration date of the token.
    ///  returns a <c>long</c> that represent the expiration date Zero if Facebook has not been enabled
    /// </summary>
    public long GetExpirationDate()
    {
        long expirationDate = 0L;
        if (_enabled)
            expirationDate = _driver.GetExpirationDate();
        else
            ValbezoDebug.LogWarning("[Facebook][GetExpirationDate] Could not find Facebook Driver or Facebook has been disabled.");

        return expirationDate;
    }

    /// <summary>
    ///  <c>Login</c> asks the driver to authenticate the user
    ///  with the Facebook app.
    /// </summary>
    public void Login()
    {
        if (_enabled)
            _driver.Login();
        else
            ValbezoDebug.LogWarning("[Facebook][Login] Could not find Facebook Driver or Facebook has been disabled.");
    }

    /// <summary>
    ///  <c>Logout</c> Deletes the current session and invalidates tokens
    /// </summary>
    public void Logout()
    {
        if (_enabled)
        {
            _driver.Logout();
            // Clears only the cached copy; GetAccessToken still asks the driver for its own token.
            _accessToken = string.Empty;
        }
        else
            ValbezoDebug.LogWarning("[Facebook][Logout] Could not find Facebook Driver or Facebook has been disabled.");
    }

    #endregion

    #region Graph Requests

    /// <summary>
    /// A match needs the same path, the same number of parameters and every key/value pair of the
    /// pending entry present in the new set. Pairs compare by key and value equality, so two
    /// dictionaries holding {"fields","id,name,gender"} match even as separate objects. The HTTP
    /// method is not compared.
    /// </summary>
    private bool IsAlreadyWaitingGraphRequest(string graphPath, Dictionary<string, object> parameters)
    {
        var value = false;

        foreach (WaitingGraphRequest waiting in _pendingRequests)
        {
            if (waiting.graphPath != graphPath || (waiting.parameters == null) != (parameters == null)
                || (parameters != null && waiting.parameters.Count != parameters.Count))
                continue;

            // Except yields the pending pairs missing from the new set; any such pair means the
            // two requests differ.
            if (parameters != null && waiting.parameters.Except(parameters).Any())
                continue;

            value = true;
            break;
        }
        return value;
    }

    /// <summary>
    /// Called from the callback of an answered request: it drops that request from the pending list
    /// and re-sends each held request that no longer matches anything pending.
    /// </summary>
    private void NewRequestArrival(WaitingGraphRequest newRequest)
    {
        // The struct is rebuilt from the same path, method, parameter dictionary and handler, and
        // struct equality compares those fields, so it matches the entry added in GraphRequest.
        _pendingRequests.Remove(newRequest);
        // Each held call re-sent here goes into _pendingRequests, so a second identical held call
        // then matches it and stays held. With two held copies of "me", one is re-sent now and the
        // other waits for that answer.
        _stackRequests.RemoveAll(waiting =>
        {
            if (!IsAlreadyWaitingGraphRequest(waiting.graphPath, waiting.parameters))
            {
                GraphRequest(waiting.graphPath, waiting.httpMethod, waiting.parameters, waiting.completionHandler);
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Sends a graph call through the driver and later calls completionHandler with (error, null)
    /// or (null, parsed JSON). Identical calls in flight are not merged: the held copy is sent
    /// again later and gets its own answer.
    /// </summary>
    public void GraphRequest(string graphPath, string httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
    {
        if (_enabled)
        {
            // A duplicate is only recorded; its handler runs after it is re-sent from
            // NewRequestArrival.
            if (IsAlreadyWaitingGraphRequest(graphPath, parameters))
            {
                ValbezoDebug.LogWarning("[Facebook] Already asking graph request: " + graphPath + ", stacking it");
                _stackRequests.Add(new WaitingGraphRequest(graphPath, httpMethod, parameters, completionHandler));
            }
            else
            {
                _pendingRequests.Add(new WaitingGraphRequest(graphPath, httpMethod, parameters, completionHandler));
                int id = -1;
                // The wrapper first releases held duplicates and then runs the caller's handler,
                // so held calls are already re-sent when the handler runs.
                id = registerRequest(delegate(string s, object o)
                    {
                        NewRequestArrival(new WaitingGraphRequest(graphPath, httpMethod, parameters, completionHandler));
                        if (completionHandler != null) completionHandler(s, o);
                    });
                // The id ties the driver's later success or failure event back to the wrapper
                // stored in _requestsCallback.
                _driver.GraphRequest(graphPath, httpMethod, parameters, id);
            }
        }
        else
        {
            ValbezoDebug.LogWarning("[Facebook][GraphRequest] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }

    #endregion
    
    #region API graphRequests

    /// <summary>
    /// Hands back the user's id, or the literal string "error" on a failed call or a reply that is
    /// not a JSON object.
    /// </summary>
    public void SlashMe(Action<string> onComplete)
    {
        string method = "me";
        Dictionary<string, object> dict = new Dictionary<string, object> { { "access_token", GetAccessToken() } };
        GraphRequest(method, "GET", dict, (error, result) =>
        {
            if (error != null)
            {
                ValbezoDebug.LogError("[Facebook] SlashMe - error = " + error);
                onComplete("error");
            }
            else
            {
                // The exact type check accepts only a decoded JSON object; MiniJSON returns lists,
                // strings or numbers for other replies.
                if (result != null && result.GetType() == typeof(Dictionary<string, object>))
                {
                    onComplete(((Dictionary<string, object>)result)["id"].ToString());
                }
                else
                {
                    ValbezoDebug.LogError("[Facebook] SlashMe - type error = " + (result == null ? "null" : result.GetType().ToString()));
                    onComplete("error");
                }
            }
        });
    }

    /// <summary>
    /// Requests only the listed fields of the current user and hands back the decoded object, or
    /// null when the call fails or the reply is not an object.
    /// </summary>
    public void DetailedSlashMe(List<string> fields, Action<Dictionary<string, object>> onComplete)
    {
        string method = "me";
        string strFields = string.Empty;
        // Joins the names with commas, so ["id","name"] becomes "id,name"; an empty list sends an
        // empty "fields" value.
        if (fields.Count > 0)
        {
            bool first = true;
            foreach (string field in fields)
            {
                //not the first , just add the field
                if (first) { first = false; }
                else { strFields += ","; }
                strFields += field;
            }
        }
        Dictionary<string, object> dict = new Dictionary<string, object> { { "fields", strFields }, { "access_token", GetAccessToken() } };
        GraphRequest(method, "GET", dict, (error, result) =>
        {
            if (error != null)
            {
                ValbezoDebug.LogError("[Facebook] DetailedSlashMe - error = " + error);
                if (onComplete != null) { onComplete(null); }
            }
            else
            {
                if (result != null && result.GetType() == typeof(Dictionary<string, object>))
                {
                    onComplete((Dictionary<string, object>)result);
                }
                else
                {
                    ValbezoDebug.LogError("[Facebook] DetailedSlashMe - type error = " + (result == null ? "null" : result.GetType().ToString()));
                    if (onComplete != null) { onComplete(null); }
                }
            }
        });
    }

    /// <summary>
    /// The attribute holds the permission lists this method needs; GetFacebookPermissionsForAMethod
    /// reads them back by the method's name, so the string passed below must match it.
    /// </summary>
    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { "publish_stream" })]
    public void PostMessage(string message, Action<string, object> completionHandler)
    {
        FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("PostMessage");
        // The message is posted only after any missing publish permission has been granted; a
        // refused permission is passed to the caller as the error with a null result.
        ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
        {
            Dictionary<string, object> dict = new Dictionary<string, object> { { "message", message } };
            GraphRequest("me/feed", "POST", dict, completionHandler);
        }, error => { if (completionHandler != null) completionHandler(error, null); });
    }

    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { "publish_stream" })]
    public void PostMessageWithLink(string message, string link, string linkName, Action<string, object> completionHandler)
    {
        FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("PostMessageWithLink");
        // Same permission gate as PostMessage, adding the link and its display name to the feed
        // post.
        ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
        {
            Dictionary<string, object> dict = new Dictionary<string, object>
                    { { "message", message }, { "link", link }, { "name", linkName } };
            GraphRequest("me/feed", "POST", dict, completionHandler);
        }, error => completionHandler(error, null));
    }

    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { "publish_stream" })]
    public void PostMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
    {
        FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("PostMessageWithLinkAndLinkToImage");
        // Posts to the feed with a link, link name, image URL sent as "picture" and a caption,
        // once publish permission is in place.
        ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
        {
            Dictionary<string, object> dict = new Dictionary<string, object>
                    { { "message", message }, { "link", link }, { "name", linkName }, { "picture", linkToImage }, {"caption", caption} };
            GraphRequest("me/feed", "POST", dict, completionHandler);
        }, error => completionHandler(error, null));
    }

    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { "publish_stream" })]
    public void PostImage(byte[] image, string message, Action<string, object> completionHandler)
    {
        FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("PostImage");
        // The raw bytes travel as the "picture" parameter of a me/photos upload; the driver
        // decides how they are encoded.
        ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
        {
            Dictionary<string, object> dict = new Dictionary<string, object>
                    { 
                        { "picture", image }, 
                        { "message", message }
                    };
            GraphRequest("me/photos", "POST", dict, completionHandler);
        }, error => completionHandler(error, null));
    }

    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { "publish_stream" })]
    public void PostImageToAlbum(byte[] image, string caption, string albumId, Action<string, object> completionHandler)
    {
        FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("PostImageToAlbum");
        ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
        {
            Dictionary<string, object> dict = new Dictionary<string, object>
                    { { "picture", image }, { "message", caption} };
            // albumId is used as the whole graph path, so the caller supplies the full path of the
            // album's photo edge.
            GraphRequest(albumId, "POST", dict, completionHandler);
        }, error => completionHandler(error, null));
    }

    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { "publish_stream" })]
    public void UnlockAchievement(string achievementNumber, Action<string, object> completionHandler)
    {
        FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("UnlockAchievement");
        // achievementNumber is appended into a fixed achievement URL, so it must produce a page
        // that exists there.
        ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
        {
            Dictionary<string, object> dict = new Dictionary<string, object>
                    { { "access_token", GetAccessToken() }, { "achievement", "http://game-server.example/babelcasino/achievements/achievement_" + achievementNumber + ".html"} };
            GraphRequest("me/achievements", "POST", dict, completionHandler);
        }, error => completionHandler(error, null));
    }

    /// <summary>
    /// Sends no parameters and no permission check, so the call relies on the token the driver
    /// attaches itself.
    /// </summary>
    public void GetFriends(Action<string, object> completionHandler)
    {
        GraphRequest("me/friends", "GET", null, completionHandler);
    }

    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { })]
    public void UserInfos(string userId, Action<string, object> onComplete)
    {
        FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("UserInfos");
        ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
        {
            GraphRequest(userId, "GET", null, onComplete);
        }, error => { onComplete(error, null); });
    }

    /// <summary>
    /// Exchanges the app id and secret for an app token using the client-credentials grant and
    /// caches it in _appAccessToken for PostScore.
    /// </summary>
    public void GetAppAccessToken(string appId, string appSecret, Action<string> completionHandler)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>
                { { "client_id", appId }, {"client_secret", appSecret}, { "grant_type", "client_credentials" }};
        GraphRequest("oauth/access_token", "GET", dict, (error, obj) =>
        {
            if (obj is string)
            {
                var result = obj as string;
                // Only a plain string reply beginning with "access_token=" counts; every
                // occurrence of that prefix is then removed, so "access_token=abc" yields "abc".
                // Any other reply, including a decoded JSON object, gives null.
                if (result.StartsWith("access_token="))
                {
                    _appAccessToken = result.Replace("access_token=", string.Empty);
                    completionHandler(_appAccessToken);
                }
                else
                {
                    completionHandler(null);
                }
            }
            else
            {
                completionHandler(null);
            }
        });
    }

    /// <summary>
    /// Reports true only when the reply decodes to the JSON value true; every failure, including
    /// the checks below, reports false.
    /// </summary>
    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { "publish_stream" })]
    public void PostScore(string userId, int score, Action<bool> completionHandler)
    {
        FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("PostScore");
        ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
        {
            // These checks run after the permission step, so the user may be asked for publish
            // permission before the call fails for lack of an app token.
            if (_appAccessToken == null)
            {
                ValbezoDebug.LogWarning("[Facebook] PostScore: you must first retrieve the app access token before posting a score");
                completionHandler(false);
                return;
            }
            if (userId == null)
            {
                ValbezoDebug.LogWarning("[Facebook] PostScore: a valid userId is required to post a score");
                completionHandler(false);
                return;
            }

            var path = userId + "/scores";
            Dictionary<string, object> dict = new Dictionary<string, object>
                { { "score", score.ToString() }, {"app_access_token", _appAccessToken}, { "access_token", _appAccessToken} };

            GraphRequest(path, "POST", dict, (error, obj) =>
            {
                if (error == null && obj is bool)
                {
                    var scoreResult = (bool)obj;
                    completionHandler(scoreResult);
                }
                else
                {
                    completionHandler(false);
                }
            });
        }, error =>
        {
            ValbezoDebug.LogWarning("[PostScore] Error: " + error);
            completionHandler(false);
        });
    }

    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { })]
    public void GetScores(string userId, Action<string, object> onComplete)
    {
        FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("GetScores");
        // The path is built before the permission step, and the attribute lists no permissions, so
        // the request is sent at once.
        var path = userId + "/scores";
        ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
        {
            GraphRequest(path, "GET", null, onComplete);
        }, error => { onComplete(error, null); });
    }

    /// <summary>
    /// Loads id, name and gender of one user and stores them in _friendsInfos under the returned
    /// id. It reports false only when the call itself fails.
    /// </summary>
    private void RegisterFriendInfos(string id, Action<bool> completionHandler)
    {
        GraphRequest(id, "GET", new Dictionary<string, object> { { "fields", "id,name,gender" } }, (error, result) =>
        {
            if (error != null)
            {
                ValbezoDebug.LogWarning("[Facebook][RegisterFriendInfos] RegisterFriendInfos failed. Error : " + error);
                completionHandler(false);
            }
            else
            {
                if (result != null && result.GetType() == typeof(Dictionary<string, object>))
                {
                    // Each key is indexed directly, so a reply lacking "gender" (for example when
                    // it is not shared) raises a missing-key exception.
                    var id2 = ((Dictionary<string, object>)result)["id"].ToString();
                    var name = ((Dictionary<string, object>)result)["name"].ToString();
                    var gender = ((Dictionary<string, object>)result)["gender"].ToString();
                    Dictionary<string, string> infos = new Dictionary<string, string> { { "name", name }, { "gender", gender } };
                    // Dictionary.Add throws if the id is already stored, which cannot happen
                    // within one load unless the friend list repeats an id.
                    _friendsInfos.Add(id2, infos);
                }
                completionHandler(true);
            }
        });
    }

    /// <summary>
    /// Fetches the ids of friends who also use the app through an FQL query URL and then loads each
    /// friend's details one by one with RegisterFriendInfos.
    /// </summary>
    public void GetAndSaveFriendsInfos(Action<bool> completionHandler)
    {
        WWW www = new WWW("https://api.facebook.com/method/fql.query?query=select%20uid,%20name%20from%20user%20where%20is_app_user%20=%201%20and%20uid%20in%20(SELECT%20uid2%20FROM%20friend%20WHERE%20uid1%20=%20me())&access_token=" + GetAccessToken());
        _coroutinerGameObject.GetComponent<FacebookCoroutiner>().StartCoroutine(WaitForRequest(www, obj =>
        {
            if (obj is IList<string>)
            {
                // Counts down the per-friend answers; with three ids the handler gets true only
                // after the third success. An empty list starts no request, so this countdown
                // never reports true.
                int nbRequest = obj.Count;
                // A fresh dictionary is assigned before the loads begin, dropping the previous
                // results.
                _friendsInfos = new Dictionary<string, Dictionary<string, string>>();
                foreach (string id in obj)
                {
                    RegisterFriendInfos(id, result =>
                    {
                        if (!result)
                        {
                            completionHandler(false);
                        }
                        else
                        {
                            nbRequest--;
                            if (nbRequest == 0)
                            {
                                completionHandler(true);
                            }
                        }
                    });
                }
            }
            else
            {
                ValbezoDebug.LogWarning("[Facebook][GetAndSaveFriendsInfos] GetAndSaveFriendsInfos failed. Error : " +
                                      obj.ToString());
            }
            if (!(obj is IList<string>) || obj.Count == 0) completionHandler(false);
        }));
    }

    /// <summary>
    /// Asks for the picture of one user at the given size with redirect off, so the reply carries
    /// the URL inside "data" instead of the image. The size is sent as text, so Vector2(50, 50)
    /// sends "50" and "50".
    /// </summary>
    private void RegisterFriendPicture(string id, Vector2 size, Action<bool> completionHandler)
    {
        GraphRequest(id + "/picture", "GET", new Dictionary<string, object> { { "width", size.x.ToString() }, { "height", size.y.ToString() }, { "redirect", "false" } }, (error, result) =>
        {
            if (error != null)
            {
                ValbezoDebug.LogWarning("[Facebook][RegisterFriendPicture] RegisterFriendPicture failed. Error : " + error);
            }

            if (result != null && result.GetType() == typeof(Dictionary<string, object>))
            {
                Dictionary<string, object> data = (Dictionary<string, object>)((Dictionary<string, object>)result)["data"];
                var url = data["url"].ToString();
                _friendsPictures.Add(id, url);
            }
            // Called with true even after an error, so every friend advances the caller's
            // countdown.
            completionHandler(true);
        });
    }

    /// <summary>
    /// Same friend-id query as GetAndSaveFriendsInfos, followed by one picture-URL request per
    /// friend with a countdown that reports true after the last answer.
    /// </summary>
    public void GetAndSaveFriendsPicturesURL(Vector2 size, Action<bool> completionHandler)
    {
        WWW www = new WWW("https://api.facebook.com/method/fql.query?query=select%20uid,%20name%20from%20user%20where%20is_app_user%20=%201%20and%20uid%20in%20(SELECT%20uid2%20FROM%20friend%20WHERE%20uid1%20=%20me())&access_token=" + GetAccessToken());
        _coroutinerGameObject.GetComponent<FacebookCoroutiner>().StartCoroutine(WaitForRequest(www, obj =>
        {
            if (obj is IList<string>)
            {
                int nbRequest = obj.Count;
                _friendsPictures = new Dictionary<string, string>();
                foreach (string id in obj)
                {
                    RegisterFriendPicture(id, size, result =>
                    {
                        if (!result)
                        {
                            completionHandler(false);
                        }
                        else
                        {
                            nbRequest--;
                            if (nbRequest == 0)
                            {
                                completionHandler(true);
                            }
                        }
                    });
                }
            }
            else
            {
                ValbezoDebug.LogWarning("[Facebook][GetAndSaveFriendsPicturesURL] GetFriendsInfos failed. Error : " +
                                      obj.ToString());
            }
            if (!(obj is IList<string>) || obj.Count == 0) completionHandler(false);
        }));
    }

    /// <summary>
    /// Waits for the WWW download and pulls out the text between each &lt;uid&gt; and &lt;/uid&gt;
    /// pair. On a download error the callback is never called.
    /// </summary>
    IEnumerator WaitForRequest(WWW www, Action<IList<string>> callback)
    {
        yield return www;
        // check for errors
        if (www.error != null)
        {
            // Only the part of the URL before '?' is logged, so the query string with the access
            // token is not written out.
            ValbezoDebug.LogWarning("[Facebook WWW Manager] ERROR = " + www.error + " With URL : " + www.url.Split('?')[0]);
        }
        else if (www.text != null)
        {
            List<string> loadedDataDict = new List<string>();
            // The piece before the first "<uid>" holds no id, so the loop starts at 1. For
            // "<r><uid>1</uid><uid>2</uid></r>" the list becomes ["1","2"].
            string[] slicedXml = www.text.Split(new string[] { "<uid>" }, StringSplitOptions.None);
            for (int i = 1; i < slicedXml.Length; ++i)
            {
                string[] slicedXml2 = slicedXml[i].Split(new string[] { "</uid>" }, StringSplitOptions.None);
                loadedDataDict.Add(slicedXml2[0]);
            }

            if (callback != null)
            {
                callback(loadedDataDict);
            }
        }
    }

    #endregion

    #region Likes

    /// <summary>
    /// Needs the user_likes read permission; once granted, it asks which of the given page ids the
    /// user is a fan of and stores the matches for IsLiked.
    /// </summary>
    [FacebookPermissions(requiredReadPermissions = new string[] { "user_likes" }, requiredPublishPermissions = new string[] { })]
    public void RequestLikes(Action<bool> completionHandler, params string[] ids)
    {
        FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("RequestLikes");
        ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
        {
            // Cleared only after permission is granted, so a refused permission leaves the
            // previous list in place.
            _likes = new List<string>();
            var query = "SELECT page_id FROM page_fan WHERE uid= me() AND (";
            for (var i = 0; i < ids.Length; i++)
            {
                if (i != 0)
                    query += " OR ";
                // Backslashes are doubled before quotes are escaped, so the backslash added in
                // front of a quote is not doubled again; null ids become empty strings. For ids
                // "1" and "2" the condition reads (page_id = '1' OR page_id = '2').
                query = query + "page_id = '" + (ids[i] ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'") + "'";
            }
            query += ")";
            GraphRequest("fql", "GET", new Dictionary<string, object> { { "q", query } }, (error, obj) =>
            {
                if (error == null && obj is IDictionary<string, object>)
                {
                    // An answer without a "data" list falls through to the false call below.
                    var list = ((IDictionary<string, object>)obj)["data"] as IList<object>;
                    if (list != null)
                    {
                        foreach (var o in list)
                        {
                            var pageInfo = (IDictionary<string, object>)o;
                            var pageId = pageInfo["page_id"].ToString();
                            _likes.Add(pageId);
                        }
                        completionHandler(true);
                        return;
                    }
                }
                else
                {
                    ValbezoDebug.LogWarning("[Facebook][RequestLikes] Like request failed. Error : " + error);
                }
                completionHandler(false);
            });
        }, error =>
        {
            ValbezoDebug.LogWarning("[RequestLikes] Error: " + error);
            completionHandler(false);
        });
    }

    /// <summary>
    /// Reads the list built by RequestLikes, so it must be called after a RequestLikes run has
    /// reached its permission-granted step.
    /// </summary>
    public bool IsLiked(string pageId)
    {
        return _likes.Contains(pageId);
    }

    #endregion

    #region Dialog
    /// <summary>
    /// The enabled check comes first, so a disabled instance never prompts for permissions; a
    /// refused permission is only logged and nothing reaches the caller.
    /// </summary>
    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { "publish_stream" })]
    public void ShowDialog(string dialogType, Dictionary<string, object> parameters)
    {
        if (_enabled)
        {

            FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("ShowDialog");
            ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
            {
                _driver.ShowDialog(dialogType, parameters);
            }, error => ValbezoDebug.LogWarning("[ShowDialog] Error: " + error));
        }
        else
        {
            ValbezoDebug.LogWarning("[Facebook] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }

    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { "publish_stream" })]
    public void ShowPostMessageDialog()
    {
        if (_enabled)
        {

            FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("ShowPostMessageDialog");
            ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
            {
                // A null parameter map opens the publish dialog with no prefilled content.
                _driver.ShowDialog("stream.publish", null);
            }, error => ValbezoDebug.LogWarning("[ShowPostMessageDialog] Error: " + error));
        }
        else
        {
            ValbezoDebug.LogWarning("[Facebook] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }

    [FacebookPermissions(requiredReadPermissions = new string[] { }, requiredPublishPermissions = new string[] { "publish_stream" })]
    public void ShowPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption)
    {
        if (_enabled)
        {
            FacebookPermissions facebookPermissions = GetFacebookPermissionsForAMethod("ShowPostMessageDialogWithOptions");
            ManagePermissions(facebookPermissions.requiredReadPermissions, facebookPermissions.requiredPublishPermissions, () =>
            {
                Dictionary<string, object> dict = new Dictionary<string, object>
                        {
                            { "link", link }, 
                            { "name", linkName }, 
                            { "picture", linkToImage }, 
                            {"caption", caption}
                        };
                _driver.ShowDialog("stream.publish", dict);
            }, error => ValbezoDebug.LogWarning("[ShowPostMessageDialogWithOptions] Error: " + error));
        }
        else
        {
            ValbezoDebug.LogWarning("[Facebook][ShowPostMessageDialogWithOptions] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// <c>RequestSuccess</c> calls registered callback method passing the Facebook json response.
    /// </summary>
    /// <param name='id'>
    /// a <c>int</c> that represents the id of the Facebook API request
    /// </param>
    public void RequestSuccess(int id)
    {
        // The driver result is read before the id lookup, so an id with no stored callback, such
        // as -1, is read and then ignored.
        var data = _driver.GetRequestResult(id);
        if (_requestsCallback.ContainsKey(id))
        {
            // Successful replies are parsed with MiniJSON, so callbacks receive a
            // Dictionary<string, object>, List<object>, string, number, bool or null.
            _requestsCallback[id](null, Json.Deserialize(data));
            _requestsCallback.Remove(id);
        }
    }

    /// <summary>
    /// The driver's raw text becomes the error argument and the result is always null here.
    /// </summary>
    public void RequestFailed(int id)
    {
        var data = _driver.GetRequestResult(id);
        if (_requestsCallback.ContainsKey(id))
        {
            _requestsCallback[id](data, null);
            _requestsCallback.Remove(id);
        }
    }

    /// <summary>
    /// Ids rise by one per call; the counter is not checked, so after int.MaxValue it wraps to
    /// negative values.
    /// </summary>
    private int registerRequest(Action<string, object> completionHandler)
    {
        int id = _requestId;
        _requestId++;
        _requestsCallback[id] = completionHandler;
        return id;
    }

    #endregion

    #region Permissions

    #region Permissions management
    /// <summary>
    /// Does nothing, not even call completionHandler, when the driver has no token yet; otherwise
    /// it runs after the permissions reply has been merged into _permissions.
    /// </summary>
    public void GetPermissions(Action completionHandler)
    {
        if (this.GetAccessToken() == null || this.GetAccessToken() == string.Empty)
        {
            ValbezoDebug.Log("[Facebook][GetPermissions] You must retrieve the user access token before getting permissions");
            return;
        }
        GraphRequest("me/permissions", "GET", new Dictionary<string, object> { { "access_token", this.GetAccessToken() } }, (error, result) =>
        {
            this.PermissionsCompletionHandler(error, result);
            if (completionHandler != null)
            {
                completionHandler();
            }
        });
    }

    /// <summary>
    /// Each entry of "data" is read as a map, and every key whose value prints as "1" is taken as a
    /// granted permission. Names are appended without checking for duplicates, so repeated loads
    /// can list one name twice; Contains checks are unaffected.
    /// </summary>
    void PermissionsCompletionHandler(string error, object result)
    {
        if (error != null)
        {
            ValbezoDebug.LogWarning("[Facebook] PermissionsCompletionHandler: error" + error);
        }
        else
        {
            if (result != null && result.GetType() == typeof(Dictionary<string, object>))
            {
                // The cast expects MiniJSON's List<object> for the "data" array.
                List<object> listResult = (List<object>)((Dictionary<string, object>)result)["data"];
                if (listResult != null)
                {
                    foreach (object item in listResult)
                    {
                        if (item.GetType() == typeof(Dictionary<string, object>))
                        {
                            foreach (KeyValuePair<string, object> field in (Dictionary<string, object>)item)
                            {
                                if ("1".Equals(field.Value.ToString()))
                                {
                                    _permissions.Add(field.Key);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when any required read or publish permission is absent from _permissions.
    /// </summary>
    bool NeedsNewPermissionsApproval(string[] requiredReadPermissions, string[] requiredPublishPermissions)
    {
        var readPermCount = GetMissingPermissions(requiredReadPermissions).Length;
        var publishPermCount = GetMissingPermissions(requiredPublishPermissions).Length;

        return (readPermCount + publishPermCount > 0);
    }

    /// <summary>
    /// True as soon as a single requested name appears in any ask still awaiting the user. An ask
    /// for publish_stream therefore waits while another ask including publish_stream is on screen.
    /// </summary>
    private bool IsAlreadyWaitingOnePermissionInIt(string[] requiredReadPermissions, string[] requiredPublishPermissions)
    {
        foreach (WaitingPermission waiting in _permissionApprovalList)
        {
            if (requiredReadPermissions != null)
            {
                foreach (string permission in requiredReadPermissions)
                {
                	// IndexOf needs a non-null array in the waiting entry; the attribute lists
                	// supply empty arrays, not null.
                	int index = System.Array.IndexOf(waiting.requiredReadPermissions, permission);
                    if (index != -1)
                        return true;
                }
            }

            if (requiredPublishPermissions != null)
            {
                foreach (string permission in requiredPublishPermissions)
                {
                    int index = System.Array.IndexOf(waiting.requiredPublishPermissions, permission);
                    if (index != -1)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs when an ask finishes, whether granted or refused: it removes the finished ask from the
    /// approval list and retries each stacked ask that no longer overlaps one in progress.
    /// </summary>
    private void NewPermissionsArrived(WaitingPermission arrival)
    {
        _permissionApprovalList.Remove(arrival);
        _permissionStack.RemoveAll(waiting =>
                                   {
                                       if (!IsAlreadyWaitingOnePermissionInIt(waiting.requiredReadPermissions, waiting.requiredPublishPermissions))
                                       {
                                           // After a grant the names are already in _permissions,
                                           // so a retried ask whose needs are now met runs its
                                           // completion at once instead of prompting again.
                                           ManagePermissions(waiting.requiredReadPermissions, waiting.requiredPublishPermissions, waiting.completionHandler, waiting.errorHandler);
                                           return true;
                                       }
                                       return false;
                                   });
    }

    /// <summary>
    /// Runs completionHandler immediately when nothing is missing; otherwise it asks the user, or
    /// defers behind an overlapping ask. Exactly one of completionHandler or errorHandler is called
    /// for the final outcome of a non-deferred ask.
    /// </summary>
    public void ManagePermissions(string[] requiredReadPermissions, string[] requiredPublishPermissions, Action completionHandler, Action<string> errorHandler)
    {
        if (NeedsNewPermissionsApproval(requiredReadPermissions, requiredPublishPermissions))
        {
            // A deferred ask is not shown now; it is retried from NewPermissionsArrived when the
            // overlapping ask ends.
            if (IsAlreadyWaitingOnePermissionInIt(requiredReadPermissions, requiredPublishPermissions))
            {
                WaitingPermission waitingPermission = new WaitingPermission(requiredReadPermissions, requiredPublishPermissions, completionHandler, errorHandler);
                ValbezoDebug.Log("[Facebook][ManagePermissions] Missing permissions but already asking for some of them, stacking the request. Id: " + waitingPermission.id);
                _permissionStack.Add(waitingPermission);
            }
            else
            {
                // Recorded before prompting so that asks arriving while the dialog is open see the
                // overlap.
                WaitingPermission approval = new WaitingPermission(requiredReadPermissions, requiredPublishPermissions, completionHandler, errorHandler);
                _permissionApprovalList.Add(approval);               
                GetNewPermissionsApproval(requiredReadPermissions, requiredPublishPermissions, () => 
                                          { 
                                              // Stacked asks are released before the caller's
                                              // handler runs, so their retries start first.
                                              NewPermissionsArrived(approval); 
                                              if (completionHandler != null) completionHandler(); 
                                          }, (result) => 
                                          { 
                                              NewPermissionsArrived(approval); 
                                              if (errorHandler != null) errorHandler(result); 
                                          });
            }
        }
        else if (completionHandler != null)
        {
            completionHandler();
        }
    }

    /// <summary>
    /// Asks for missing read permissions first and, only if that succeeds, for missing publish
    /// permissions. Each group is added to _permissions as soon as its request reports no error; a
    /// failure in either group calls errorHandler once and stops.
    /// </summary>
    void GetNewPermissionsApproval(string[] requiredReadPermissions, string[] requiredPublishPermissions, Action completionHandler, Action<string> errorHandler)
    {
        string[] missingReadPermissions = GetMissingPermissions(requiredReadPermissions);
        string[] missingPublishPermissions = GetMissingPermissions(requiredPublishPermissions);

        if (missingReadPermissions.Length > 0)
        {
            RequestNewReadPermissions(missingReadPermissions, (error, obj) =>
            {

                if (error == null)
                {
                    // Adds the requested names rather than names read back from the server, so
                    // _permissions reflects what was asked for and answered without error.
                    for (var i = 0; i < missingReadPermissions.Length; i++)
                    {
                        _permissions.Add(missingReadPermissions[i]);
                    }
                    // Publish permissions are asked only after the read dialog has returned, so
                    // the user sees at most one prompt at a time.
                    if (missingPublishPermissions.Length > 0)
                    {
                        RequestNewPublishPermissions(missingPublishPermissions, (error2, obj2) =>
                        {
                            if (error2 == null)
                            {
                                for (var i = 0; i < missingPublishPermissions.Length; i++)
                                {
                                    _permissions.Add(missingPublishPermissions[i]);
                                }
                                completionHandler();
                            }
                            else
                            {
                                errorHandler("[Facebook][RequestNewPublishPermissions] failed. Error : " + error2);
                            }

                        });
                    }
                    else
                    {
                        completionHandler();
                    }
                }
                else
                {
                    errorHandler("[Facebook][RequestNewReadPermissions] failed. Error : " + error);
                    //user failed or cancelled to validation fail 
                }
            });
        }
        else if (missingPublishPermissions.Length > 0)
        {
            RequestNewPublishPermissions(missingPublishPermissions, (error, obj) =>
            {

                if (error == null)
                {
                    for (var i = 0; i < missingPublishPermissions.Length; i++)
                    {
                        _permissions.Add(missingPublishPermissions[i]);
                    }
                    completionHandler();
                }
                else
                {
                    errorHandler("[Facebook][RequestNewPublishPermissions] failed. Error : " + error);
                }

            });
        }
        else
        {
          completionHandler();
        }
    }

    /// <summary>
    /// Keeps the order of the required list and treats a null list as needing nothing, so it
    /// returns an empty array then.
    /// </summary>
    string[] GetMissingPermissions(string[] requiredPermissions)
    {
        List<string> missingPermissions = new List<string>();
        if (requiredPermissions != null)
        {
            foreach (string perm in requiredPermissions)
            {
                if (!Permissions.Contains(perm))
                {
                    missingPermissions.Add(perm);
                }
            }
        }
        return missingPermissions.ToArray();
    }

    /// <summary>
    /// Looks up a public method by name and returns its FacebookPermissions attribute. A method
    /// name with overloads would make the lookup ambiguous, and a method without the attribute
    /// yields null.
    /// </summary>
    private FacebookPermissions GetFacebookPermissionsForAMethod(string methodName)
    {
        var methods = typeof(Facebook).GetMethod(methodName);
        return (FacebookPermissions)Attribute.GetCustomAttribute(methods, typeof(FacebookPermissions));
    }

    /// <summary>
    /// A null handler sends id -1, which is never registered, so the driver's answer is dropped.
    /// </summary>
    void RequestNewReadPermissions(string[] requiredPermissions, Action<string, object> completionHandler)
    {

        int id = -1;
        if (completionHandler != null)
        {
            id = registerRequest(completionHandler);
        }
        _driver.RequestNewReadPermissions(requiredPermissions, id);
    }

    /// <summary>
    /// Same as RequestNewReadPermissions but routes to the driver's publish-permission request.
    /// </summary>
    void RequestNewPublishPermissions(string[] requiredPermissions, Action<string, object> completionHandler)
    {
        int id = -1;
        if (completionHandler != null)
        {
            id = registerRequest(completionHandler);
        }
        _driver.RequestNewPublishPermissions(requiredPermissions, id);
    }

    /// <summary>
    /// Checks only the locally known list; it does not ask the server.
    /// </summary>
    public bool IsPermissionAvailable(string perm)
    {
        return _permissions.Contains(perm);
    }

    #endregion

    #region Waiting methods structures
    /// <summary>
    /// Snapshot of one graph call. Value equality over these four fields is what lets
    /// NewRequestArrival find the matching pending entry; parameters and handler compare by
    /// reference.
    /// </summary>
    struct WaitingGraphRequest
    {
        public string graphPath;
        public string httpMethod;
        public Dictionary<string, object> parameters;
        public Action<string, object> completionHandler;
        public WaitingGraphRequest(string inGraphPath, string inHttpMethod, Dictionary<string, object> inParameters, Action<string, object> inCompletionHandler)
        {
            graphPath = inGraphPath;
            httpMethod = inHttpMethod;
            parameters = inParameters;
            completionHandler = inCompletionHandler;
        }
    }

    /// <summary>
    /// Snapshot of one permission ask and its handlers, with an id taken from the shared counter.
    /// </summary>
    struct WaitingPermission
    {
        public int id;
        public string[] requiredReadPermissions;
        public string[] requiredPublishPermissions;
        public Action completionHandler;
        public Action<string> errorHandler;
        public WaitingPermission(string[] inRequiredReadPermissions, string[] inRequiredPublishPermissions, Action inCompletionHandler, Action<string> inErrorHandler)
        {
            // Each construction takes the next number, so two separately built asks carry
            // different ids.
            ++Count;
            id = Count; 
            requiredReadPermissions = inRequiredReadPermissions;
            requiredPublishPermissions = inRequiredPublishPermissions;
            completionHandler = inCompletionHandler;
            errorHandler = inErrorHandler;
        }
    }

    #endregion
    #endregion
}
