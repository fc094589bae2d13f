/*
 * NGUI label that shows a localised text: setting KeyLoc shows the text of that key from
 * ValbezoLocManager, and the label shows it again in the new language whenever the language
 * changes. A key given in the inspector is shown from Start. A null or empty key leaves the text
 * as it is.
 */
using UnityEngine;

public class UILabelValbezo : UILabel
{
	[SerializeField]
	private string _keyLoc = string.Empty;

	public string KeyLoc
	{
		get { return _keyLoc; }
		set
		{
			_keyLoc = value;
			// Removing first keeps one subscription per label however often the key is set.
			ValbezoLocManager.EventLanguageHasChangedForGUI -= OnLanguageHasChanged;
			ValbezoLocManager.EventLanguageHasChangedForGUI += OnLanguageHasChanged;
			ShowKeyText();
		}
	}

	/// <summary>
	/// A key given in the inspector (or copied with a prefab) is shown from the first frame.
	/// </summary>
	private void Start()
	{
		if (!string.IsNullOrEmpty(_keyLoc))
		{
			KeyLoc = _keyLoc;
		}
	}

	private void ShowKeyText()
	{
		if (!string.IsNullOrEmpty(_keyLoc))
		{
			text = ValbezoLocManager.GetLocalisation(_keyLoc);
		}
	}

	private void OnLanguageHasChanged()
	{
		// A destroyed label stops listening.
		if (this == null)
		{
			ValbezoLocManager.EventLanguageHasChangedForGUI -= OnLanguageHasChanged;
			return;
		}
		ShowKeyText();
	}
}
