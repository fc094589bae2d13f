/*
 * Shows a friends leaderboard for one of three survival difficulties as a vertical list of prefab
 * rows under a grid. Selecting a new difficulty clears the grid, adds a "Loading..." row and asks
 * the ranking service for pages of iSize rows. Each successful page adds rows 100 units apart and
 * moves the loading row below the last one. Update asks for another page while the sliding panel
 * has scrolled past half of its content height. A failed request sets the page counter to -1,
 * which stops all further loading.
 */
using UnityEngine;
using System;
using Valbezo;

public class LeaderboardsScreen : MonoBehaviour
{
	[SerializeField]
	private GameObject _LeaderboardsMenuPrefab;

	[SerializeField]
	private GameObject _SlidingPanel;

	[SerializeField]
	private UILabel _Title;

	[SerializeField]
	private UIGrid _UIGrid;

	private GameObject _loading;

	int nextPageToLoad = 1;
	int iSize = 10; //Don't touch this

	private ELeaderboardsCW _difficulty;

	public void setTitleAndReload(ELeaderboardsCW diff)
	{
		// Picking the difficulty already shown does nothing, so the list is not rebuilt.
		if (diff != _difficulty)
		{
			_difficulty = diff;
			_Title.GetComponent<UILabelValbezo>().KeyLoc = "Panel_LeaderboardTitle." + _difficulty.ToString();
			onSwitchMiddle();
		}
	}

	private GameObject createLeaderboardItem(Vector3 position, string username, string rank, string rating)
	{
		GameObject leaderboardlist =(GameObject) Instantiate(_LeaderboardsMenuPrefab, _UIGrid.transform.position, Quaternion.identity);
		leaderboardlist.transform.parent = _UIGrid.transform;
		leaderboardlist.transform.localPosition = position;
		leaderboardlist.transform.localScale = Vector3.one;
		leaderboardlist.SetActive(true);
		
		// Labels are matched by their object name; a label with any other name keeps its text,
		// loses its key and is only logged.
		UILabel[] labellist = leaderboardlist.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labellist)
		{
			//We are filling-all-by-ourselves mode, so any existing key is removed
			label.GetComponent<UILabelValbezo>().KeyLoc = string.Empty;
			
			if (label.cachedTransform.name.Equals("Label_Gamer"))
				label.text = username;
			
			else if (label.cachedTransform.name.Equals("Label_Rank"))
				label.text = rank;
			
			else if (label.cachedTransform.name.Equals("Label_Score"))
				label.text = rating;
			
			else Debug.Log("[LeaderboardsScreen]No such label in LeaderboardItem: " + label.cachedTransform.name);
		}
		
		return leaderboardlist;
	}
	
	private void showLoading(bool b)
	{
		_loading.SetActive(b);
		
		Vector3 temp = new Vector3((b) ? 0 : -10000, 0, 0);
		_loading.transform.localPosition = _loading.transform.localPosition + temp;
	}
	
	private void loadMoreDatas()
	{	
		showLoading(true);
		
		UserGameCenter.Instance.ReadRankingPage((int)_difficulty, ERankingPopulationFilter.Friend, iSize, nextPageToLoad, (EUserGameCenterResult result) =>
        {
        	Debug.Log("[LeaderboardsScreen] Tried to load page " + nextPageToLoad + ": " + result);
            if (result == EUserGameCenterResult.Success)
			{
				for(int i = 0; i < iSize; ++i)
				{
					// Ranks are 1-based: with iSize 10, page 2 reads ranks 11 to 20 and places
					// them at y = -1000 down to -1900.
					RankingRow? row = UserGameCenter.Instance.GetRankingAt((nextPageToLoad - 1) * iSize + i+1);
					if (row != null)
					{
						RankingRow rr = (RankingRow) row;
						createLeaderboardItem(new Vector3(0,-((nextPageToLoad - 1) * iSize + i) * 100,0), 
							rr.username,
							rr.rank.ToString(),
							rr.rating);
					}
				}
				// The child count includes the loading row itself, so with 20 rows plus it the
				// loading row lands at y = -2000, just after the last row.
				_loading.transform.localPosition = new Vector3(0, -(_UIGrid.transform.GetChildCount()-1) * 100, 0);
				nextPageToLoad++;
			}
            else
			{
				nextPageToLoad = -1;
			}
		});
		
		showLoading(false);
	}

	private void OnOpenLeaderboardEasy()
	{
		setTitleAndReload(ELeaderboardsCW.E_LEADERBOARD_SURVIVAL_EASY);
	}

	private void OnOpenLeaderboardMedium()
	{
		setTitleAndReload(ELeaderboardsCW.E_LEADERBOARD_SURVIVAL_MEDIUM);
	}

	private void OnOpenLeaderboardHard()
	{
		setTitleAndReload(ELeaderboardsCW.E_LEADERBOARD_SURVIVAL_HARD);
	}
	
	private void onSwitchMiddle()
	{
		for (int i = _UIGrid.transform.GetChildCount() - 1; i>=0; --i)
		{
			GameObject currentscore = _UIGrid.transform.GetChild(i).gameObject;
			NGUITools.Destroy(currentscore);
		}

		_loading = createLeaderboardItem(new Vector3(0,0,0), "Loading...", string.Empty, string.Empty);
		_loading.name = "loadingItem";
		nextPageToLoad = 1; //Don't touch this
		
		// Up to ten pages are requested in a row, stopping early if a failed request has already
		// set the counter to -1.
		for (int i=0;i<10 && nextPageToLoad != -1;i++)
			loadMoreDatas();
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (nextPageToLoad != -1 && _loading != null) //-1 is no more scores left
		{
			UIDraggablePanel uiPanel = _SlidingPanel.GetComponent<UIDraggablePanel>();
			
			// This is the panel offset as a fraction of the content height; above 0.5 means more
			// than half of the list has been scrolled past.
			double currentYClipped = (_SlidingPanel.transform.localPosition.y / uiPanel.bounds.size.y);
			
			if (currentYClipped > 0.5)
			{
				Debug.Log("[LeaderboardsScreen]Loading new scores..." + currentYClipped);
				loadMoreDatas();
			}
		}
	}
}
