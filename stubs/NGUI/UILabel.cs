// Stand-in for NGUI's UILabel: a widget that holds its text, font and line width (nothing is drawn here).
using UnityEngine;

public class UILabel : UIWidget
{
	UIFont mFont;
	string mText = "";
	int mLineWidth = 0;

	public UIFont font
	{
		get { return mFont; }
		set { mFont = value; }
	}

	public string text
	{
		get { return mText; }
		set { mText = (value != null) ? value : ""; }
	}

	public int lineWidth
	{
		get { return mLineWidth; }
		set { mLineWidth = value; }
	}
}
