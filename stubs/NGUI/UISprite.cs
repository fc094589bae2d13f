// Stand-in for NGUI's UISprite: a widget that holds its atlas and sprite name (nothing is drawn here).
using UnityEngine;

public class UISprite : UIWidget
{
	UIAtlas _atlas;
	string _spriteName = "";

	public UIAtlas atlas
	{
		get { return _atlas; }
		set { _atlas = value; }
	}

	public string spriteName
	{
		get { return _spriteName; }
		set { _spriteName = value; }
	}
}
