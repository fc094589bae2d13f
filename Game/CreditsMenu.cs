/*
 * Builds a looping credits roll. At Start it reads the "Credits" text resource as XML, turns each
 * CreditsEntry into an NGUI label stacked downward, and clips the panel to the UI root's height
 * with the screen's aspect ratio. Update then moves the credits panel up at _movingSpeed units per
 * second and puts it back below the screen once the whole stack has passed the top. _yPos carries
 * the running bottom of the stack from CreateElement into the Update limit.
 */
using UnityEngine;
using System;
using Valbezo;
using Valbezo.Utils;

public class CreditsMenu : MonoBehaviour {
	[SerializeField] private UIPanel _creditsPanel;
	/// <summary>
	/// Position for the next label; it starts at 0 and only decreases, so after loading it equals
	/// minus the total stack height.
	/// </summary>
	private float _yPos = 0f;
    [SerializeField] private UIFont _font;
	[SerializeField] private float _fontSizeName = 30.0f;
	[SerializeField] private float _fontSizeTitle = 50.0f;
	[SerializeField] private float _fontSizeSubTitle = 40f;
	[SerializeField] private float _fontSizeLegalMention = 30f;
	[SerializeField] private Color _nameColor = Color.black;
	[SerializeField] private Color _titleColor = Color.black;
	[SerializeField] private Color _subTitleColor = Color.black;
	[SerializeField] private Color _legalMentionColor = Color.black;
	[SerializeField] private float _movingSpeed = 60f;
	private float _uiHeight = 1080;

    private Vector3 HalfScreenSize {
		get {
			// Half the UI height plus a 20-unit margin; with the default height of 1080 this gives
			// (0, 560, 0).
			return  new Vector3(0, _uiHeight / 2 + 20, 0);
		}
	}
	
	void Start () {
		_uiHeight = (float) this.GetComponentInParent<UIRoot>().activeHeight;
		_yPos = 0f;
		LoadConfigXml();
		// The clip width keeps the screen aspect: a 1920x1080 screen with activeHeight 1080 gives
		// a 1920 by 1080 range.
		GetComponent<UIPanel>().clipRange = new Vector4(0, 0, _uiHeight * Screen.width / Screen.height, _uiHeight);
	}
	
	void OnEnable() {
	}
	
	void OnDisable() {
	}
	
	void onSwitchMiddle() {
		// Subtracting twice the vector negates it, so the panel starts half a screen plus margin
		// below center, for example at y = -560 with a 1080 height.
		_creditsPanel.transform.localPosition = HalfScreenSize - (HalfScreenSize * 2);
	}
	
	void Update () {
		// The limit is the stack height plus half the screen. With ten labels of scale 30, _yPos
		// is -300, so the panel keeps rising until y passes 300 + 560 = 860 and is then reset to
		// -560.
		if (_creditsPanel.transform.localPosition.y <= - _yPos + HalfScreenSize.y) {
			_creditsPanel.transform.localPosition = _creditsPanel.transform.localPosition + new Vector3( 0,  _movingSpeed * Time.deltaTime, 0);
		}
		else {
			_creditsPanel.transform.localPosition = HalfScreenSize - (HalfScreenSize * 2);
        }
    }
	
	/// <summary>
	/// A type other than the four known ones still gets a label, keeping whatever color and scale
	/// AddWidget gave it.
	/// </summary>
	void CreateElement(string sType, string sValue) {
		UILabel label = NGUITools.AddWidget<UILabel>(_creditsPanel.gameObject);
		label.font = _font;
		if (sType.Equals("Name")) {
			label.color = _nameColor;
			label.transform.localScale	= new Vector3(_fontSizeName, _fontSizeName, 1);
		}
		if (sType.Equals("Title")) {
			label.color = _titleColor;
			label.transform.localScale = new Vector3(_fontSizeTitle, _fontSizeTitle, 1);
		}
		if (sType.Equals("SubTitle")) {
			label.color = _subTitleColor;
			label.transform.localScale = new Vector3(_fontSizeSubTitle, _fontSizeSubTitle,1);
		}
		if (sType.Equals("LegalMention")) {
			label.color = _legalMentionColor;
			label.transform.localScale = new Vector3(_fontSizeLegalMention, _fontSizeLegalMention, 1);
		}
		
		
		label.text = sValue;
		label.transform.localPosition = new Vector3(0, _yPos, -1);
		
		// Label height is taken to be its scale, so the next label starts directly below; a
		// 50-scale title moves _yPos down by 50.
		_yPos -= label.transform.localScale.y;

		_creditsPanel.AddWidget(label);
	}
	
    private void LoadConfigXml() {
        // Loads the resource named Credits and casts it to a TextAsset before parsing.
        TextAsset xmlAsset = (TextAsset)Resources.Load("Credits");
        XMLParser xmlParser = new XMLParser(xmlAsset.text);
        XMLElement xmlShop = xmlParser.Parse();
        if (xmlShop == null) {
            Debug.LogError("[Credits] Unable to find or load the credits XML file!");
            return;
        }
		
        foreach (IXMLNode node in xmlShop.Children) {
			string sType = null;
            string sValue = null;
			
            // Only CreditsEntry children are used; any other element is skipped with a warning.
            if (!node.value.Equals("CreditsEntry")) {
                Debug.LogWarning("[Credits] Unexpected entry: " + node.value);
                continue;
            }
			// If an attribute appears twice, the later value overwrites the earlier one.
			foreach (XMLAttribute attribute in node.Attributes) {
				if (attribute.name.Equals("type")) {
					sType = attribute.value;
					continue;
				}
				if (attribute.name.Equals("value")) {
					sValue = attribute.value;
					continue;
				}
			}
			if (sType == null || sValue == null) {
                Debug.LogError("[Credits] Could not find required attributes 'type' and 'value' in CreditsEntry.");
                continue;
            }
			CreateElement(sType, sValue);
		}
		
		
	}
}
