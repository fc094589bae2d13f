/*
 * Moves a character along a hexagonal path one cell per activation, then hands control to the wait
 * controller. A cursor advances by speed times frame time along the spline that joins the current
 * cell to the next. Halfway along, the character's grid cell switches to the next cell; at the end
 * the point index advances and the wait controller takes over. After the last inter-cell spline
 * the state becomes walking-to-shoot-zone. The next activation then follows a destination spline
 * to the character's shoot spot and ends in the shooting state. When the character really dies or
 * arrives at the end, the index, the shoot zone and the cell are reset.
 */
using System;
using UnityEngine;

public class CharacterControllerWalking : AbstractCharacterController {
		/// <summary>
		/// -1 means no shoot spot has been read yet, and GoOnDestZoneSpline runs its one-time setup
		/// while it holds -1.
		/// </summary>
		private int iCurrentShootZone = -1;
		/// <summary>
		/// Index of the cell being left; inter-cell spline i joins cell i to cell i + 1.
		/// </summary>
		private int iCurrentPoint;

		private CharacterJumpAnimation _charJumpAnim;

		private CharacterIconsFeedback _iconsFeedback;

		[SerializeField] private SimpleFx _soundEnemyLand;

		private Animation test;

		[HideInInspector]
		public HexagonalPath AssociatedPath;

		/// <summary>
		/// Distance travelled on the current spline. It is cleared on disable and at the end of
		/// each hop, so every activation starts at the beginning of a spline.
		/// </summary>
		private float m_CursorOnSpline = 0f;
		protected override void SpecificAwake()
		{
			_charJumpAnim = GetComponent<CharacterJumpAnimation>();
		}

		void Start()
		{
			Character.SomethingHappenToThisCharacter += ResetPosition;

			_iconsFeedback = GetComponent<CharacterIconsFeedback>();
		}

		void OnEnable()
		{
			float curveDuration = 0f;

			if (Character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_WALKING)
			{
			    // Places the character on its starting cell. It then stretches the jump animation
			    // to the spline length, so the landing matches the arrival.
			    Character.CurrentGridCell = AssociatedPath.oCellsPath[iCurrentPoint];
			    curveDuration = AssociatedPath.oInterCellsSpline[iCurrentPoint].Length;
			    if (_charJumpAnim != null)
			    {
			        _charJumpAnim.SetCurveLength(curveDuration);
			        _charJumpAnim.Play();
			    }
			} 
		}

		void OnDisable()
		{
			m_CursorOnSpline = 0f;
		}

		void HasBeenDestroyedCallback(ValbezoPath destroyedNode)
		{
			
		}

		/// <summary>
		/// Reads the cell after the current point, so the path must hold at least one cell past
		/// iCurrentPoint.
		/// </summary>
		public bool CanMove()
		{
			//Return true if no character is on the next cell, false otherwise
			if(AssociatedPath.oCellsPath[iCurrentPoint + 1].CurrentCharacter != null)
			{
				return false;
			}
			return true;
		}

		void Update()
		{
			// No movement happens outside gameplay, and the cursor does not advance while paused
			// this way.
			if(! CavemenSingleton.InGameFlow.InGame)
			{
				return;
			}

				if (Character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_WALKING)
				{

					GoOnSpline();	
				}
				else if (Character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_WALKING_TOSHOOTZONE)
				{
					GoOnDestZoneSpline();
				}
		}

		void GoOnDestZoneSpline ()
		{
			// Runs once per approach. It tells the destination zone the character entered, then
			// reads the shoot spot from the character's shoot properties.
			if(iCurrentShootZone == -1)
			{
				DestinationZone destZone = AssociatedPath.GetComponent<DestinationZone>();
				destZone.CharacterEntersTheDestinationZone(Character.gameObject);
					
				iCurrentShootZone = Character.ShootProperties.shootSpot;
				
				// With no shoot spot the character goes back to waiting. Because iCurrentShootZone
				// stays -1, the whole setup repeats on the next activation.
				if (iCurrentShootZone == -1) {
					Character.controller.SetNextController<CharacterControllerWaitNextTurn> ();
					return;
				}
				
				float curveDuration = AssociatedPath.oDestinationCellsSpline [iCurrentShootZone].Length;
				if (_charJumpAnim != null) {
					_charJumpAnim.SetCurveLength (curveDuration);
					_charJumpAnim.Play ();
				}
			}

			BaseSpline.SplineIterator iterator = AssociatedPath.oDestinationCellsSpline[iCurrentShootZone].GetIterator();
			m_CursorOnSpline += (Character.speedProperties.Speed * Time.deltaTime);
					
			iterator.SetOffset(m_CursorOnSpline);
			iterator.SetTransform(AssociatedPath.transform);
			Vector3 pos = iterator.GetPosition();
			transform.position = pos;

			// With a destination spline of length 4, the grid cell switches to the shoot spot's
			// cell once the cursor reaches 2.
			if (m_CursorOnSpline >= AssociatedPath.oDestinationCellsSpline[iCurrentShootZone].Length * 0.5f)
			{
					Character.CurrentGridCell = AssociatedPath.oDestCellsPath[iCurrentShootZone];
			}

			if (m_CursorOnSpline >= AssociatedPath.oDestinationCellsSpline[iCurrentShootZone].Length)
			{
				// The state is set before the handoff, so the wait controller's OnEnable sees
				// shooting and waits a single turn.
				Character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_SHOOTING;

				Character.controller.SetNextController<CharacterControllerWaitNextTurn>();
			}
		}

		void GoOnSpline()
		{
			if(_iconsFeedback != null)
			{
				_iconsFeedback.PrintTerrainFeedback();
			}

			BaseSpline.SplineIterator iterator = AssociatedPath.oInterCellsSpline[iCurrentPoint].GetIterator();
			m_CursorOnSpline += (Character.speedProperties.Speed * Time.deltaTime);
					
			iterator.SetOffset(m_CursorOnSpline);
			iterator.SetTransform(AssociatedPath.transform);
			Vector3 pos = iterator.GetPosition();
			transform.position = pos;
					
			// Halfway threshold: on a spline of length 3, the character is counted on the next
			// cell from a cursor of 1.5 onward.
			if (m_CursorOnSpline >= AssociatedPath.oInterCellsSpline[iCurrentPoint].Length  * 0.5f)
			{
					Character.CurrentGridCell = AssociatedPath.oCellsPath[iCurrentPoint + 1];
			}

			if (m_CursorOnSpline >= AssociatedPath.oInterCellsSpline[iCurrentPoint].Length)
			{
				// The landing sound starts in the same frame as the handoff to waiting.
				GoToWaitNextTurn();

				if(_soundEnemyLand != null)
				{
					_soundEnemyLand.StartFx();
				}
			}
		}

		void GoToWaitNextTurn()
		{
			m_CursorOnSpline = 0;
	
			iCurrentPoint ++;
			// With 5 inter-cell splines, finishing the hop from point 4 makes the index 5. This
			// switches the state so the next activation heads to the shoot zone.
			if(iCurrentPoint >= AssociatedPath.oInterCellsSpline.Count)
			{
				Character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_WALKING_TOSHOOTZONE;		
			}

			Character.controller.SetNextController<CharacterControllerWaitNextTurn>();
		}

    #region IPause implementation

    public override void SpecificOnPause()
    {

    }

    public override void SpecificOnResume()
    {

    }

    #endregion

    /// <summary>
    /// Subscribed in Start; other event types leave the walking progress untouched.
    /// </summary>
    void ResetPosition(GameObject character, Character.ECharacterEventType eEventType)
    {
        if(eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED || eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HAS_ARRIVED_END)
        {
			iCurrentPoint = 0;
			iCurrentShootZone = -1;
            Character.CurrentGridCell = null;
        }
    }
}
