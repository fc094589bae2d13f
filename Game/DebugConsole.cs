/*
 * On-screen debug menu drawn with immediate-mode GUI, kept only when build config enables it;
 * otherwise Awake destroys its own object. A JSON asset maps category names to objects that map
 * command names to either null or a list of option lists, one per argument. Taps walk down depth
 * levels: 0 lists categories, 1 lists commands, and 2 and up list the options for each argument in
 * turn. Once every argument is picked, the command name is sent as a Unity message with the chosen
 * values, and the menu returns to the top. A corner button toggles the menu, and Update counts
 * frames each second for the FPS label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Valbezo;

public class DebugConsole : MonoBehaviour
{	
	static	private	string	sMessagePopup = string.Empty;
	
	public	TextAsset _consoleCommandsJson;

	[SerializeField]
	private	bool			_show = false;

	private	bool			_showFPS = false;

	private bool			_debugOn = false;

	public	int				_maxRows = 8;

	public	int				_maxColumns = 3;

	/// <summary>
	/// The entries shown at the current depth; set to null while a command launches and rebuilt
	/// right after.
	/// </summary>
	private	IList			_currentList;

	private	int				_depth;

	public	float			_marginVertical = 10.0f;

	public	float			_marginHorizontal = 10.0f;

	public	float			_spaceBetweenButtonsHorizontal = 10.0f;

	public	float			_spaceBetweenButtonsVertical = 10.0f;

	private	Dictionary<String, object>		_categoryDict;

	private	Dictionary<String, object>		_commandDict;

	private	List<object>					_argList;

	private	String							_commandName;

	/// <summary>
	/// One slot per argument, filled as each argument depth is answered.
	/// </summary>
	private	object[]                        _commandArgs;

	private	float							_yPos;

	private	float							_xPos;

	private	float							_width;

	private	float							_height;

	private	float							_widthPlus;

	private	float							_heightPlus;

	private	float							_widthControls;

	private	float							_widthControlsPlus;

	private	int								_curRow;

	/// <summary>
	/// Together with _maxIndex, marks the half-open window [_minIndex, _maxIndex) of entries drawn
	/// on screen.
	/// </summary>
	private	int								_minIndex;

	private	int								_maxIndex;

	private	float							_screenWidth;
	private float			timeA;
	public	int				fps;
	public	int				lastFPS;

	public	GUIStyle		textStyle;
	
	/// <summary>
	/// With a 1000x800 screen, 10 for the margins and spacing, 3 columns and 8 rows: width
	/// (1000-20-20)/3 = 320, control width (1000-20-30)/4 = 237.5, height (800-20-80)/9 ≈ 77.8. The
	/// extra ninth row is reserved for the control buttons under the grid.
	/// </summary>
	private	void	ComputeSize()
	{
		_screenWidth = Screen.width;

		float	remainingWidth = Screen.width - 2.0f*_marginHorizontal - (_maxColumns-1)*_spaceBetweenButtonsHorizontal;
		float	remainingHeight = Screen.height - 2.0f*_marginVertical - _maxRows*_spaceBetweenButtonsVertical;
		float	remainingWidthControls = Screen.width - 2.0f*_marginHorizontal - 3.0f*_spaceBetweenButtonsHorizontal; 

		_width = remainingWidth/_maxColumns;
		_widthPlus = _width + _spaceBetweenButtonsHorizontal;

		_widthControls = remainingWidthControls/4.0f;
		_widthControlsPlus = _widthControls + _spaceBetweenButtonsHorizontal;

		_height = remainingHeight/(_maxRows + 1);
		_heightPlus = _height + _spaceBetweenButtonsVertical;
	}

	void	Awake()
	{	
		bool	debugOn = ( BuildConfigVariables.Instance.GetVariable( "com.valbezo.game.debug.displayConsole" ) == "true"  );

		if( !debugOn )
		{
			Destroy(gameObject);
			return;
		}	

		_showFPS = BuildConfigVariables.Instance.GetVariable("com.valbezo.game.debug.displayFPS") == "true";

		ComputeSize ();

		_minIndex = 0;
		// The first page holds a full grid of rows times columns entries.
		_maxIndex = _maxRows*_maxColumns;

		string		consoleCommandsString = _consoleCommandsJson.text;

		_categoryDict = Json.Deserialize(consoleCommandsString) as Dictionary<String, object>;

		_depth = 0;

		UpdateDepth();
	}

	private	void	ResetGUI()
	{
		_yPos = _marginVertical;
		_xPos = _marginHorizontal;
		_curRow = 0;
	}

	private	bool	DisplayButton(string sText)
	{
		return GUI.Button( new Rect(_xPos, _yPos, _width, _height), sText );
	}

	private	bool	DisplayControlButton(string sText)
	{
		return GUI.Button( new Rect(_xPos, _yPos, _widthControls, _height), sText );
	}

	/// <summary>
	/// Fills the grid column by column: after _maxRows buttons, the position moves one column right
	/// and back to the top.
	/// </summary>
	private	void	ComputeNextButton()
	{
		_curRow++;

		if (_curRow < _maxRows)
		{
			_yPos += _heightPlus;
		}
		else
		{
			_yPos = _marginVertical;
			_xPos += _widthPlus;
			_curRow = 0;
		}
	}

	private	void	UpdateControlButtons()
	{
		ResetGUI ();

		// The control row sits in the reserved row below the full grid.
		_yPos += _maxRows*_heightPlus;

		if( _depth > 0 )
		{
			if( DisplayControlButton("Back") )
			{
				_depth--;
				
				UpdateDepth();
			}
		}

		// Previous always takes the second slot, even when Back is not drawn.
		_xPos += _widthControlsPlus;

		if ( DisplayControlButton ("Previous") )
		{
			if( _minIndex > 0 )
			{
				// Paging shifts by one column of _maxRows entries, not a full page: with 8 rows
				// and 3 columns, Next moves [0,24) to [8,32), and only while entries remain past
				// the window.
				_maxIndex -= _maxRows;
				_minIndex -= _maxRows;
			}
		}

		
		_xPos += _widthControlsPlus;
		
		if ( DisplayControlButton ("Next") )
		{
			if( _maxIndex < _currentList.Count  )
			{
				_maxIndex += _maxRows;
				_minIndex += _maxRows;
			}
		}
	}

	private	void	UpdateDepth()
	{
		_minIndex = 0;
		_maxIndex = _maxRows*_maxColumns;

		if( _depth == 0 ) 
		{
			_currentList = new List<String>(_categoryDict.Keys);
			
		}
		else if(_depth == 1)
		{
			_currentList = new List<String>(_commandDict.Keys);
		}
		else if(_depth > 1)
		{
			// Depth 2 shows the options for argument 0, depth 3 those for argument 1, and so on.
			int		index = _depth -2;

			if( index < _argList.Count )
			{
				_currentList = _argList[index] as List<object>;
			}
			else
			{
				// Reached when a command has an empty argument list, so it launches at once with a
				// zero-length argument array.
				LaunchCommand();
			}
		}
	}

	private	void	LaunchCommand()
	{
		_currentList = null;

		if( _debugOn )
		{
			string	argsText = string.Empty;

			if( _commandArgs != null )
			{
				foreach(object arg in _commandArgs)
				{
					argsText += arg.ToString();
					argsText += ", ";
				}
			}

			Valbezo.ValbezoDebug.Log("Launching debug command: " + _commandName + ", args: " + argsText);

		}

		// SendMessage targets components on this same GameObject and passes the whole array as one
		// parameter, which is null for commands without arguments.
		SendMessage( _commandName, _commandArgs );

		_depth = 0;
		// Resetting to depth 0 rebuilds the category list that the launch cleared.
		UpdateDepth();
	}

	private	void	OnButtonClicked(int i)
	{
		string	buttonName = _currentList[i].ToString();

		if( _depth == 0 )
		{
			// selecting a category
			_commandDict = _categoryDict[buttonName] as Dictionary<String, object>;

			_depth++;

			UpdateDepth();
		}
		else if( _depth == 1)
		{
			// selecting a command
			_commandName = buttonName;
			
			_argList = _commandDict[buttonName] as List<object>;
			
			if( _argList != null )
			{
				_commandArgs = new object[_argList.Count];
				
				_depth++;
				
				UpdateDepth();
			}
			else
			{
				_commandArgs = null;
				LaunchCommand();
			}
		}
		else if( _depth > 1)
		{
			// selecting an argument
			int		index = _depth - 2;
			
			// Stores the raw parsed JSON value, not its label text.
			_commandArgs[ index ] = _currentList[i];
			
			index++;
			
			if( index < _argList.Count)
			{
				_depth++;
				UpdateDepth();
			}
			else
			{
				LaunchCommand();
			}
		}
	}

	private	void	OnGUI()
	{
		if( _showFPS == true )
		{
			// The FPS label sits near the top-right corner.
			Rect	FPSDisplayRect = new Rect (Screen.width - 90, 2.0f, 80.0f, 80.0f);
			GUI.Label (FPSDisplayRect, string.Empty + lastFPS, textStyle); 
		}

		// The layout is recomputed when the width changes, as on rotation; a change in height
		// alone does not trigger it.
		if( _screenWidth != Screen.width)
		{
			ComputeSize ();
		}
	
		if( _show == true)
		{
			// displaying buttons

			ResetGUI ();

			// Stops at whichever comes first, the end of the page or the end of the list.
			for(int i=_minIndex;i<_currentList.Count && i<_maxIndex; ++i)
			{
				string	buttonName = _currentList[i].ToString();

				if( DisplayButton( buttonName ) )
				{
					OnButtonClicked(i);
				}

				ComputeNextButton();
			}
		
			UpdateControlButtons();
		}

		// The toggle is a square with side _height in the bottom-right corner, drawn even while
		// the menu is hidden.
		float	invisibleButtonX = Screen.width - _marginHorizontal - _height;
		float	invisibleButtonY = Screen.height - _marginVertical - _height;

		if( GUI.Button(new Rect( invisibleButtonX , invisibleButtonY , _height, _height), "Debug" ) )
		{
			_show = !_show;
		}
	}

	void Update()
	{
		//measure average frames per second
		
		if (Time.realtimeSinceStartup - timeA <= 1)
		{
			fps++;
		}
		else
		{
			lastFPS = fps + 1;
			timeA = Time.realtimeSinceStartup;
			fps = 0;
		}
	}

	static public	void	ShowDebugPopup(string message)
	{
		sMessagePopup = message;
	}
}
