/*
 * Index and position helpers: ClampIndex pins an index to [0, len-1], WrapIndex wraps it into [0,
 * len) by modulo, and WrapPosition brings a position into range by the given wrap mode.
 */
using UnityEngine;

public class SplineUtil 
{
	public static int ClampIndex(int idx, int len)
	{
		if(idx < 0)
			idx = 0;
		else if(idx > len-1)
			idx = len-1;
			
		return idx;
	}
	
	/// <summary>
	/// len must be positive, since integer % by zero throws; with len 5, -1 gives 4 and 7 gives 2.
	/// </summary>
	public static int WrapIndex(int idx, int len)
	{
		if(idx < 0)
			idx = (len + (idx % len)) % len;
		else if(idx >= len-1)
			idx = idx % len;
			
		return idx;
	}
	
	public static float WrapPosition(BaseSpline.SplineWrapMode wrapmode, float pos, float len)
	{
		switch(wrapmode)
		{
			case BaseSpline.SplineWrapMode.Loop:
				// pos less than 0
				if(pos < 0)
				{
					// Adds whole lengths until the position is non-negative: len 10, pos -3 gives
					// wrapped 1 and pos 7.
					int wrapped = ((int)(-pos/len)) + 1;
					pos += (wrapped * len);
				}
				// and is over max length
				else if(pos >= len)
				{
					int wrapped = ((int)(pos/len));
					pos -= (wrapped * len);
				}
				break;
				
			case BaseSpline.SplineWrapMode.PingPong:
				// pos less than 0
				if(pos < 0)
				{
					int wrapped = ((int)(-pos/len)) + 1;
					
					// An odd wrap count mirrors the remainder: len 10, pos -3 gives wrapped 1 and
					// pos 10 - 7 = 3, and pos 13 in the branch below gives 7.
					if(wrapped%2 == 0)
						pos += (wrapped * len);
					else
						pos = len - (pos + (wrapped*len));
				}
				// and is over max length
				else if(pos >= len)
				{
					int wrapped = ((int)(pos/len));
					
					if(wrapped%2 == 0)
						pos -= (wrapped * len);
					else
						pos = len - (pos - (wrapped*len));
				}
				
				break;
				
			case BaseSpline.SplineWrapMode.Repeat:
				// pos less than 0
				if(pos < 0)
				{
					int wrapped = ((int)(-pos/len)) + 1;
					pos += (wrapped * len);
				}
				// and is over max length
				else if(pos >= len)
				{
					int wrapped = ((int)(pos/len));
					pos -= (wrapped * len);
				}
				break;
			
			// Clamps to [0, len] instead of wrapping.
			case BaseSpline.SplineWrapMode.Once:
				// pos less than 0
				if(pos < 0)
				{
					pos = 0;
				}
				// and is over max length
				else if(pos > len)
				{
					pos = len;
				}
				break;
		};
		return pos;
	}
}
