/*
 * Draws page-indicator dots for a sliding panel, one per UIDragPanelContents child, and highlights
 * the page in view. Refresh destroys the dots and Init recreates them after recording or restoring
 * the panel's start position. Update, active only after InitPanel, scales and tints each dot by
 * its closeness to the current offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SlidingPanelPagedButtons : MonoBehaviour
{

    #region Inspector

    [SerializeField]
    private UIPanel _refPanelForDots;

    [SerializeField]
    private Vector3 _initialSize = Vector3.zero;
    [SerializeField]
    private Color _initialColor = Color.white;

    [SerializeField]
    private float _scaleRatio = 1.5f;
    [SerializeField]
    private Color _selectedColor = Color.grey;
    [SerializeField]
    private float _horizontalSpacing = 10f;

    [SerializeField]
    private UIAtlas _atlas;
	[SerializeField]
	private string _spriteName;

    #endregion

	private Vector3 _StartPos;
	private float _PanelCenterX;
	private bool _StartPosSet = false;
    private UIGrid _uiGrid;

    private List<UISprite> _buttonList = new List<UISprite>();

    private bool _hasStarted;

    public void InitPanel()
    {
        _hasStarted = true;
        Refresh();
    }

    void Update()
    {
        if (_hasStarted)
        {



            // This is the scroll offset in pages: 0 at the start position and 1 after sliding one
            // grid cell width to the left.
            float posx = (-transform.localPosition.x + _StartPos.x) / _uiGrid.cellWidth;
			int posxinteger = Mathf.FloorToInt(posx + 1.5f);
			posxinteger = Mathf.Clamp(posxinteger, 1, _buttonList.Count);
			for (int i = 0; i < _buttonList.Count; i++)
            {
				// The weight is a triangle peaking at posx = i. At posx 0.25, dot 0 gets 0.75, dot
				// 1 gets 0.25 and all other dots get 0.
				float newClamp = posx - i + 1;
				float clamped = Mathf.Clamp01(newClamp > 1 ? 2 - newClamp : newClamp);
                _buttonList[i].spriteName = _spriteName;
                // A weight of 1 gives _scaleRatio times the base size, and a depth from the
                // rounded scale draws larger dots above smaller ones.
                _buttonList[i].transform.localScale = _initialSize * (clamped * _scaleRatio + (1 - clamped) * 1);
                _buttonList[i].depth = 1 * Mathf.RoundToInt(_buttonList[i].transform.localScale.x);
                _buttonList[i].color = Color.Lerp(_initialColor, _selectedColor, clamped);
            }
        }
    }

    void Init()
    {
        UIDragPanelContents[] panels = GetComponentsInChildren<UIDragPanelContents>();
		// The first call stores the panel's start position and clip x; later calls snap the panel
		// back to them, so the offset restarts at 0.
		if(!_StartPosSet)
		{
			_StartPosSet = true;
			_StartPos = transform.localPosition;
			_PanelCenterX = GetComponent<UIPanel>().clipRange.x;
		}
		else
		{
			transform.localPosition = _StartPos;
			Vector4 panelRange = GetComponent<UIPanel>().clipRange;
			panelRange.x = _PanelCenterX;
			GetComponent<UIPanel>().clipRange = panelRange;
		}
		_uiGrid = GetComponentInChildren<UIGrid>();
        for (int n = 0; n < panels.Length; ++n)
        {
            UISprite newButton = NGUITools.AddWidget<UISprite>(_refPanelForDots.gameObject);
            newButton.atlas = _atlas;
            newButton.spriteName = _spriteName;
			newButton.transform.localScale = _initialSize;
			newButton.transform.localPosition = new Vector3(n * (newButton.transform.localScale.x +  _horizontalSpacing), 0, -1);
            _buttonList.Add(newButton);
        }

        // This is the sum of the first and last dot x; subtracting half of it centres the row on x
        // = 0.
        float buttonsPosCenter = _buttonList[0].transform.position.x + _buttonList[_buttonList.Count - 1].transform.position.x;

        for (int n = 0; n < panels.Length; ++n)
        {
			_buttonList[n].transform.position -= new Vector3(buttonsPosCenter/2,0,0);
        }
    }

    public void Refresh()
    {
        foreach (UISprite button in _buttonList)
        {
            Destroy(button.gameObject);
        }
        _buttonList.Clear();
        Init();
    }

}
