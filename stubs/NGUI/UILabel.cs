// Stand-in for NGUI's UILabel: a widget that holds its text, font and line width (nothing is drawn here).
using UnityEngine;

public class UILabel : UIWidget
{
	UIFont _font;
	string _text = "";
	int _lineWidth = 0;

	public UIFont font
	{
		get { return _font; }
		set { _font = value; }
	}

	public string text
	{
		get { return _text; }
		set { _text = (value != null) ? value : ""; }
	}

	public int lineWidth
	{
		get { return _lineWidth; }
		set { _lineWidth = value; }
	}
}
