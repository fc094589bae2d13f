/*
 * Game-level stage that coordinates four child stages: gameplay runs under either the in-game menu
 * or the pause menu, and the game-over stage replaces both when the game ends. Entering starts
 * gameplay with the in-game menu, and pausing swaps that menu for the pause menu. GameOver and
 * Continue switch between the menus and game over while pausing and resuming gameplay. Leaving
 * checks which overlay is active so that only the children that are running get LeaveStage.
 */
using UnityEngine;

public class BasicGameStage : PausableStage
{
	[SerializeField]
	private PausableStage _gameplayStage;
	[SerializeField]
	private AbstractStage _inGameMenuStage;
	[SerializeField]
	private AbstractStage _pauseMenuStage;
	[SerializeField]
	private AbstractStage _gameOverStage;
	
	public void GameOver()
	{
		if (_gameOverStage.Active)
		{
			ValbezoDebug.LogError("[BasicGameStage] Already in GameOver!");
			return;
		}

		if (_gameplayStage.Paused)
		{
			_pauseMenuStage.LeaveStage();
		}
		else
		{
			_gameplayStage.Pause();
			_inGameMenuStage.LeaveStage();
		}
		
		_gameOverStage.EnterStage();
	}
	
	public void Continue()
	{
		if (!_gameOverStage.Active)
		{
			ValbezoDebug.LogError("[BasicGameStage] Continue not in GameOver!");
			return;
		}
		
		_gameOverStage.LeaveStage();
		_inGameMenuStage.EnterStage();
		_gameplayStage.Resume();
	}
	
	public void Restart()
	{
		// Calling the hooks directly instead of LeaveStage and EnterStage keeps Active true and
		// fires no enter or leave events, while the children are still left and entered again.
		OnLeaveStage();
		OnEnterStage();
	}
	
	protected override void OnInit ()
	{
		_gameplayStage.Init(this);
		_inGameMenuStage.Init(this);
		_pauseMenuStage.Init(this);
		_gameOverStage.Init(this);
	}
	
	protected override void OnEnterStage()
	{
		base.OnEnterStage();

		_gameplayStage.EnterStage();
		_inGameMenuStage.EnterStage();
	}
	
	protected override void OnLeaveStage()
	{
		base.OnLeaveStage();

		if (_gameOverStage.Active)
		{
			_gameOverStage.LeaveStage();
			_gameplayStage.LeaveStage();
		}
		else if (_gameplayStage.Paused)
		{
			_pauseMenuStage.LeaveStage();
			_gameplayStage.LeaveStage();
		}
		else
		{
			_inGameMenuStage.LeaveStage();
			_gameplayStage.LeaveStage();
		}
	}
	
	protected override void OnPause()
	{
		_gameplayStage.Pause();
		_inGameMenuStage.LeaveStage();
		_pauseMenuStage.EnterStage();
	}
	
	protected override void OnResume()
	{
		_gameplayStage.Resume();
		_pauseMenuStage.LeaveStage();
		_inGameMenuStage.EnterStage();
	}
}
