/*
 * Loads the tutorial definitions from a bundled XML resource, keeps one hidden popup object per
 * popup type, and on request positions, scales and shows the right one. Start runs the steps in a
 * fixed order: parse the XML, fill the name-to-definition map, create the five popup objects, then
 * pre-build the character meshes and cards. Only one popup is visible at a time, because each show
 * call first hides the current one. A popup either blocks input with a large trigger collider or
 * follows the game's pause and resume events, and hiding undoes whichever of the two was set up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;
using Valbezo.Utils;

public class TutorielPopupManager : MonoBehaviour
{	
	/// <summary>
	/// The popup object now on screen, or null; the show, hide, pause and resume handlers all read
	/// and change it.
	/// </summary>
	GameObject _currentPopup;
	/// <summary>
	/// True when the current popup was given a blocking collider, which tells the hide step to
	/// remove the collider instead of unsubscribing from pause events.
	/// </summary>
	bool _currentPopupBlock;

	[SerializeField]
	Transform _popupTransformParent;

	[SerializeField]
	GameObject _popupText;

	[SerializeField]
	GameObject _popupLongText;

	[SerializeField]
	GameObject _popupSprite;

	[SerializeField]
	GameObject _popupLongTextSprite;

	[SerializeField]
	GameObject _popupMesh;

	/// <summary>
	/// Tutorial definitions keyed by their Name attribute; Dictionary.Add throws on a repeated key,
	/// so every Name in the XML must be unique.
	/// </summary>
	Dictionary<string, IPopupTuto> _listTuto = new Dictionary<string, IPopupTuto>();
	/// <summary>
	/// One reused popup object per type, keyed by the same type strings that Init writes to
	/// PopupType.
	/// </summary>
	Dictionary<string, GameObject> _popups = new Dictionary<string, GameObject>();

	string path = "PopupsTuto.xml";

	[SerializeField]
	Vector3 _positionPopup = new Vector3(0, 165, 0);

	[SerializeField]
	Vector3 _positionPopupBig = new Vector3(0, 60, 0);

	void Awake ()
	{
		// Publishes this instance through the shared singleton so other code can reach it;
		// OnDestroy clears the reference again.
		CavemenSingleton.TutorielPopupManager = this;
	}

	void OnDestroy ()
	{
		CavemenSingleton.TutorielPopupManager = null;
	}

	void Start ()
	{
		Init (LoadXML ());
		InstantiatePopup ();
		// These fixed-key lookups only work after InstantiatePopup has created all five entries.
		_popups["TutoWithCharacter"].GetComponent<PopupTutoMesh> ().InstantiateAllMesh ();
		_popups["TutoWithSprite"].GetComponent<PopupTutoSprite> ().InstantiateAllCards ();
		_popups["TutoLongTextWithSprite"].GetComponent<PopupTutoSprite> ().InstantiateAllCards ();
	}

	XMLElement LoadXML ()
	{
		string pathTuto = path;

		UnityEngine.Object popup = Resources.Load (pathTuto);
		// The resource must exist and be a text asset, otherwise t is null and reading t.text
		// throws.
		TextAsset t = popup as TextAsset;
		XMLParser xmlP = new XMLParser (t.text);
		XMLElement doc = xmlP.Parse ();

		return (doc);
	}

	/// <summary>
	/// Initialisation de tout les tutos du jeu.
	/// </summary>
	void Init (XMLElement document)
	{
		// The element name of each top-level child picks the loader and the popup type; the two
		// text types are forced to not Big, while the others keep whatever Big the loader left.
		foreach (IXMLNode component in document.Children)
		{
			IPopupTuto tuto = null;
			if (component.value.Equals ("TutoText"))
			{
				tuto = LoadTutoText (component);
				tuto.PopupType = "TutoText";
				tuto.Big = false;
			}
			else if (component.value.Equals ("TutoLongText"))
			{
				tuto = LoadTutoText (component);
				tuto.PopupType = "TutoLongText";
				tuto.Big = false;
			}
			else if (component.value.Equals ("TutoWithSprite"))
			{
				tuto = LoadTutoSprite (component);
				tuto.PopupType = "TutoWithSprite";
			}
			else if (component.value.Equals ("TutoLongTextWithSprite"))
			{
				tuto = LoadTutoSprite (component);
				tuto.PopupType = "TutoLongTextWithSprite";
			}
			else if (component.value.Equals ("TutoWithCharacter"))
			{
				tuto = LoadTutoCharacter (component);
				tuto.PopupType = "TutoWithCharacter";
			}
			
			_listTuto.Add (tuto.Name, tuto);
		}
	}

	/// <summary>
	/// Instanciation des Gameobject Popup qui afficheront les popups de chaque type de tuto.
	/// </summary>
	void InstantiatePopup ()
	{
		InstantiateOnePopup ("TutoText", _popupText);
		InstantiateOnePopup ("TutoLongText", _popupLongText);
		InstantiateOnePopup ("TutoWithSprite", _popupSprite);
		InstantiateOnePopup ("TutoLongTextWithSprite", _popupLongTextSprite);
		InstantiateOnePopup ("TutoWithCharacter", _popupMesh);
	}

	void InstantiateOnePopup (string type, GameObject popup)
	{
		GameObject popupInstantiation = Instantiate (popup) as GameObject;
		popupInstantiation.transform.parent = _popupTransformParent;
		popupInstantiation.transform.localScale = new Vector3 (1, 1, 1);
		// Parking the object far off-screen and deactivating it keeps it hidden until
		// ShowPopupTuto moves it into place.
		popupInstantiation.transform.position = new Vector3 (0, 10000, 0);
		popupInstantiation.SetActive (false);
		_popups.Add (type, popupInstantiation);
	}

	/// <summary>
	/// Affiche la popup correspondant au tuto passé en parametre.
	/// </summary>
	public void ShowPopupTuto (string name, List<LootItem> list, Action callback)
	{
		// The popup is shown first and then filled with cards; the card step only works for sprite
		// popup types and logs an error for the others.
		ShowPopupTuto (name, callback);
		AddCardsToPopup (name, list);
	}

	public void ShowPopupTuto (string name, Action callback)
	{
		// Non-blocking by default, so the popup hides and reappears with game pause and resume.
		ShowPopupTuto (name, callback, false);
	}

	public void ShowPopupTuto (string name, Action callback, bool block)
	{
		// Hides any popup already shown and releases its collider or event handlers before the new
		// one is set up.
		PopupHasBeenDisplayed ();
		if (_listTuto.ContainsKey (name))
		{
			IPopupTuto tuto = _listTuto[name];
			// Definitions share the single object of their type, so two tutorials of the same type
			// reuse one popup.
			PopupTuto popup = _popups[_listTuto[name].PopupType].GetComponent<PopupTuto> ();
			_currentPopup = popup.gameObject;

			popup.transform.parent = _popupTransformParent;
			// Reads the second camera in the list, so at least two cameras must be active; its
			// aspect drives the scaling.
			Camera popupCamera = Camera.allCameras[1];
			// Scale factor relative to 16:9: a 4:3 screen gives 1.3333 / 1.7778 = 0.75, and a 16:9
			// screen gives 1.
			float coef = popupCamera.aspect / 1.7777778f;

			Vector3 scaleOfBackground = popup.Background.transform.localScale;

			Vector3 pos = tuto.Big ? _positionPopupBig : _positionPopup;
			var uiRoot = UIRoot.list[0];
			float height = uiRoot.manualHeight;
			// Scales the popup's distance from the top of the UI by coef: with manualHeight 810,
			// coef 0.75 and pos.y 165, y = 405 - (405 - 165) * 0.75 = 225.
			float y = height / 2f - (height / 2f - pos.y) * coef;

			popup.transform.localPosition = new Vector3 (pos.x, y, pos.z);
			popup.transform.localScale = new Vector3 (coef, coef, 1);

			popup.gameObject.SetActive (true);
			popup.InitPopup (tuto, callback);

			// Blocking popups get a full-screen trigger collider; the others subscribe to pause
			// and resume so they disappear while the game is paused.
			if (block == true)
			{
				_currentPopupBlock = true;
				AddBoxCollider (popup.gameObject);
			}
			else
			{
				if (CavemenSingleton.InGameFlow != null)
				{
					CavemenSingleton.InGameFlow.PauseEvent += OnPause;
					CavemenSingleton.InGameFlow.ResumeEvent += OnResume;
				}
			}
		}
		else
		{
			UnityEngine.Debug.LogError ("[TutorielPopupManager] Could not find this tuto : " + name);
		}
	}

	void AddBoxCollider (GameObject pop)
	{
		BoxCollider bc = pop.AddComponent<BoxCollider> ();

		if (bc == null)
		{
			bc = pop.GetComponent<BoxCollider> ();
		}

		// The 2000 by 2000 box spans the whole UI area, so the collider catches touches anywhere
		// around the popup.
		bc.size = new Vector3 (2000, 2000, 0);
		bc.center = new Vector3 (0, 0, 0.2f);
		bc.isTrigger = true;
	}

	/// <summary>
	/// Permet d'ajouter les reward à la popup.
	/// </summary>
	void AddCardsToPopup (string name, List<LootItem> list)
	{
		// An unknown name does nothing here, because the show call has already logged it.
		if (_listTuto.ContainsKey (name))
		{
			IPopupTuto tuto = _listTuto[name];
			PopupTuto popup = _popups[_listTuto[name].PopupType].GetComponent<PopupTuto> ();
			// Only sprite popups can hold cards; the as-cast gives null for every other type, and
			// that case is logged.
			PopupTutoSprite s = popup as PopupTutoSprite;
			if (s != null)
			{
				s.FillCards (list);
			}
			else
			{
				UnityEngine.Debug.LogError ("[TutorielPopupManager] Can not add cards if popup is not PopupTutoSprite " + name);
			}
		}
	}

	/// <summary>
	/// Si une popup est affichée, la cache.
	/// </summary>
	public void PopupHasBeenDisplayed ()
	{
		// With no current popup nothing changes, so callers may call this at any time.
		if (_currentPopup != null)
		{
			// Undoes exactly what ShowPopupTuto set up: the collider for blocking popups, the
			// event handlers for the others.
			if (_currentPopupBlock == true)
			{
				Destroy (_currentPopup.GetComponent<BoxCollider> ());
			}
			else
			{
				if (CavemenSingleton.InGameFlow != null)
				{
					CavemenSingleton.InGameFlow.PauseEvent -= OnPause;
					CavemenSingleton.InGameFlow.ResumeEvent -= OnResume;
				}
			}
			// Returns the object to the parked, inactive state that InstantiateOnePopup first left
			// it in.
			_currentPopup.transform.position = new Vector3 (0, 10000, 0);
			_currentPopup.gameObject.SetActive (false);
			_currentPopup = null;
			_currentPopupBlock = false;
		}
	}

	void OnPause ()
	{
		// Pause and resume only switch visibility; the popup stays current, so a later hide still
		// cleans it up.
		if (_currentPopup != null)
		{
			_currentPopup.SetActive (false);
		}
	}

	void OnResume ()
	{
		if (_currentPopup != null)
		{
			_currentPopup.SetActive (true);
		}
	}

	IPopupTuto LoadTutoText (IXMLNode entry)
	{
		// Starts from the definition's defaults; attributes with other names are ignored.
		IPopupTuto tuto = new IPopupTuto ();

		foreach (XMLAttribute InfoEntry in entry.Attributes)
		{
			if (InfoEntry.name.Equals ("KeyLocTitle"))
			{
				tuto.KeyLocTitle = InfoEntry.value;
			}
			else if (InfoEntry.name.Equals ("Name"))
			{
				tuto.Name = InfoEntry.value;
			}
			else if (InfoEntry.name.Equals ("KeyLocDesc"))
			{
				tuto.KeyLocDesc = InfoEntry.value;
			}
			else if (InfoEntry.name.Equals ("Bloquante"))
			{
				tuto.Block = false;
			}
			else if (InfoEntry.name.Equals ("IsMouse"))
			{
				// The mere presence of IsMouse sets the flag; the attribute's value is never read.
				tuto.IsMouse = true;
			}
		}
		return tuto;
	}

	IPopupTuto LoadTutoSprite (IXMLNode entry)
	{
		IPopupTuto tuto = new IPopupTuto ();

		foreach (XMLAttribute InfoEntry in entry.Attributes)
		{
			if (InfoEntry.name.Equals ("KeyLocTitle"))
			{
				tuto.KeyLocTitle = InfoEntry.value;
			}
			else if (InfoEntry.name.Equals ("Name"))
			{
				tuto.Name = InfoEntry.value;
			}
			else if (InfoEntry.name.Equals ("KeyLocDesc"))
			{
				tuto.KeyLocDesc = InfoEntry.value;
			}
			else if (InfoEntry.name.Equals ("Bloquante"))
			{
				tuto.Block = false;
			}
			else if (InfoEntry.name.Equals ("IsMouse"))
			{
				tuto.IsMouse = true;
			}
		}
		// Sprite definitions also read their Tag child elements once the attributes are done.
		LoadTags (entry as XMLElement, tuto);
		return tuto;
	}

	void LoadTags (XMLElement rootElement, IPopupTuto tuto)
	{
		foreach (IXMLNode tagNode in rootElement.Children)
		{
			// Skips text nodes, other node kinds and any element not named Tag.
			if (tagNode.type != XMLNodeType.Element ||
				!tagNode.value.Equals ("Tag"))
			{
				// Not a tag child, just carry on.
				continue;
			}

			XMLElement tagElement;
			if (!XMLHelper.ElementFromNode (tagNode, out tagElement))
			{
				ValbezoDebug.LogWarning ("[TutorielPopupManager] Unable to cast tagNode to XElement.");
				continue;
			}
			
			// Stays null when the Tag element is empty or its first child is not text, and FromTag
			// then receives that null.
			System.String tagKey = null;

			// Should contain 1 text child in theory.
			if (tagElement.Children.Count > 0)
			{
				IXMLNode valueTag = tagElement.Children[0];

				if (valueTag.type == XMLNodeType.Text)
				{
					tagKey = valueTag.value;
				}
			}

			PopupTutoSprite.SpriteInfo info = PopupTutoSprite.SpriteInfo.FromTag (tagKey);

			// A null result leaves the tag out of AdditionalSprites.
			if (info != null)
			{
				tuto.AdditionalSprites.Add (info);
			}
		}
	}

	IPopupTuto LoadTutoCharacter (IXMLNode entry)
	{
		IPopupTuto tuto = new IPopupTuto ();
		
		foreach (XMLAttribute InfoEntry in entry.Attributes)
		{
			if (InfoEntry.name.Equals ("KeyLocTitle"))
			{
				tuto.KeyLocTitle = InfoEntry.value;
			}
			else if (InfoEntry.name.Equals ("Name"))
			{
				tuto.Name = InfoEntry.value;
			}
			else if (InfoEntry.name.Equals ("KeyLocDesc"))
			{
				tuto.KeyLocDesc = InfoEntry.value;
			}
			else if (InfoEntry.name.Equals ("Character"))
			{
				// Character popups also take a Character attribute that names the mesh to show.
				tuto.CharacterMesh = InfoEntry.value;
			}
			else if (InfoEntry.name.Equals ("Bloquante"))
			{
				tuto.Block = false;
			}
			else if (InfoEntry.name.Equals ("IsMouse"))
			{
				tuto.IsMouse = true;
			}
		}
		return tuto;
	}

}
