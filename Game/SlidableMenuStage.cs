/*
 * Menu that fills a draggable NGUI grid from a fixed set of reused items. Init creates
 * MaxNumberOfElements hidden copies of the content prefab under this object. Each enter asks the
 * subclass, index by index, whether an item is used, then moves the used items under the grid and
 * shows them. The grid then repositions, and on the next Update the panel is pulled back inside
 * its bounds. After the leave transition, the shown items go back under this object, hidden and
 * ready for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A menu that can slide horizontally.
/// 
/// Menus must derive from this class to easily obtain:
/// - a horizontal sliding background
/// - a ability to save space by reusing the UIItem widgets
/// 
/// The MenuStage must derive and implement:
/// - the maximum number of UIItem to instantiate (a realistic estimation)
/// - an init method for a given index from 0 up to the max
/// 
/// The sliding background works with the NGUI back layer:
/// - a BoxCollider with IsTrigger that has a UIDraggablePanel component,
/// the UIDragPanelContents tells the UIDraggablePanel its widget (not the collider!).
/// </summary>
public abstract class SlidableMenuStage : MenuStage
{
	protected override void OnInit()
	{
		base.OnInit();

		// All four references are required. Otherwise _isCorrect stays false, no items are
		// created, and OnEnterStage stops after the base menu transition has already started.
		if (_contentPrefab != null 
		    && _uiGrid != null 
		    && _draggablePanel != null
		    && _contentPrefab.GetComponent<UIDragPanelContents>() != null)
		{
			_isCorrect = true;
		}
		else
		{
			ValbezoDebug.LogError("[Menu.Sliding] Not configured!");
			return;
		}

		for (int i = 0; i < MaxNumberOfElements; ++i)
		{
			GameObject obj = NGUITools.AddChild(gameObject, _contentPrefab.gameObject);
			// Appends a zero-padded index to the clone's name; item 7, for example, gets "007".
			obj.name += i.ToString("000");
			_content.Add(obj);

			BoxCollider collider = obj.GetComponent<BoxCollider>();
			if (collider == null)
			{
				ValbezoDebug.LogError("[Menu.Sliding] no collider on DragPanelContent. The ");
			}
			else if (_uiGrid.cellWidth != collider.size.x
					|| _uiGrid.cellHeight != collider.size.y)
			{
				// This only warns, and the item is still kept and used.
				ValbezoDebug.LogWarning("[Menu.Sliding] DragPanelContent has a different size than UIGrid cell size...");
			}

			NGUITools.SetActive(obj, false);
		}
	}

	protected override void OnEnterStage()
	{
		base.OnEnterStage();

		if (!_isCorrect)
		{
			ValbezoDebug.LogError("[SlidableMenuStage] Not configured! ( OnEnter )");
			return;
		}

		//
		// deactivate all content
		//
		foreach (GameObject content in _content)
		{
			NGUITools.SetActive(content, false);
		}

		//
		// initialize all active content
		//
		for (int i = 0; i < MaxNumberOfElements; ++i)
		{
			GameObject contentGameObject = _content[i];

			bool shouldBeActive = InitContentAtIndex(
														i,
														contentGameObject
													);

			if (shouldBeActive)
			{
				contentGameObject.transform.parent = _uiGrid.transform;
				contentGameObject.GetComponent<UIDragPanelContents>().draggablePanel = _draggablePanel;

				NGUITools.SetActive(contentGameObject, true);
				_activeContent.Add(contentGameObject);
			}
			else if (_initializeAll)
			{
				continue;
			}
			else
			{
				break;
			}
		}

		//
		// tell NGUI that we modified the grid content
		// and force repositionning its content
		//
		NGUITools.MarkParentAsChanged(_uiGrid.gameObject);
		_uiGrid.repositionNow = true;

		// The bounds restriction waits for this object's next Update instead of running now,
		// before the grid has laid out the new items.
		_shouldResetPosition = true;
	}

	protected abstract int MaxNumberOfElements
	{
		get;
	}

	/// <summary>
	/// Inits the content at a given index.
	/// </summary>
	/// <returns>
	/// Returns false if there is no content of that index.
	/// </returns>
	/// <param name='index'>
	/// The index within the possible content range [0, MaxNumberOfElements).
	/// </param>
	/// <param name='content'>
	/// The gameObject instantiated from the content prefab that should be setup.
	/// </param>
	protected abstract bool InitContentAtIndex(
												int index, 
												GameObject content);

	private void Update()
	{
		if (_shouldResetPosition)
		{
			_draggablePanel.RestrictWithinBounds(true);
			_shouldResetPosition = false;
		}
	}

	protected override void OnLeaveStageAfterTransition()
	{
		base.OnLeaveStageAfterTransition();

		foreach(GameObject content in _activeContent)
		{
			// Moving the items back under this object takes them out of the grid, so the next
			// enter starts with an empty grid and adds back only the items in use.
			content.transform.parent = transform;
			NGUITools.SetActive(content, false);
		}
		_activeContent.Clear();
	}

	[SerializeField]
	private UIDragPanelContents			_contentPrefab;
	[SerializeField]
	private UIDraggablePanel			_draggablePanel;
	[SerializeField]
	private UIGrid						_uiGrid;
	[SerializeField]
	private bool						_initializeAll = false;

	private List<GameObject>			_content = new List<GameObject>();
	private List<GameObject>			_activeContent = new List<GameObject>();
	private bool						_shouldResetPosition = false;
	private bool						_isCorrect = false;
}
