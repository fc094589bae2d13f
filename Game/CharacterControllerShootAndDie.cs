/*
 * Sends a shooting character along an arc into the hut. The first in-game FixedUpdate builds a
 * three-point spline from the character to the hut. After that, each step advances a distance
 * cursor by the character's speed and places the character at that offset. When the cursor reaches
 * the spline's length, the character is marked as in the hut, fires the arrived-end event,
 * notifies OnAttackHutAction listeners and hits the hut with its shoot damage.
 */
using System;
using UnityEngine;

public class CharacterControllerShootAndDie : AbstractCharacterController
{
	private bool _hasShot;
	private UniSpline oDestSpline;
	private float m_CursorOnSpline;
	/// <summary>
	/// Static, so it is shared by all instances and receives the type of each character that
	/// reaches the hut.
	/// </summary>
	public static Action<Character.ECharacterType> OnAttackHutAction;
	
	CharacterJumpAnimation _charJumpAnim;
	
	[SerializeField]
	float _curveLenthRatio = 0.65f;
	
	protected override void SpecificAwake()
	{
		_charJumpAnim = GetComponent<CharacterJumpAnimation>();

	}

	private void OnEnable()
	{
		Character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_SHOOTING;
		_hasShot = false;
	}
	
	private void InitCurve()
	{
		m_CursorOnSpline = 0.0f;
		Hut oHut = CavemenSingleton.Hut;
		Vector3 oDestPos = oHut.transform.position;

		oDestSpline = new UniSpline();

		oDestSpline.AppendPoint(Character.transform.position);
		// Midpoint halfway to the hut and raised one unit. From (0,0,0) to (4,0,2) it is (2,1,1).
		oDestSpline.AppendPoint(Character.transform.position + (oDestPos - Character.transform.position)/2.0f + new Vector3(0f, 1f, 0f));
		oDestSpline.AppendPoint(oDestPos);

		oDestSpline.Build();
		_hasShot = true;

		float distance = oDestSpline.Length;
		
		if(_charJumpAnim != null)
		{
			// The jump animation length is a fraction of the arc. A 10-unit spline gives 6.5 with
			// the default ratio.
			_charJumpAnim.SetCurveLength(distance * _curveLenthRatio);
			_charJumpAnim.Play();
		}

	}

	private void FixedUpdate()
	{
		if(!CavemenSingleton.InGameFlow.InGame)
			return;
		if (!_hasShot)
		{
			InitCurve();		
		}

		// The cursor is a distance along the spline, so the speed is in units per second.
		m_CursorOnSpline += Character.speedProperties.Speed * Time.deltaTime;
		
		BaseSpline.SplineIterator oIterator = oDestSpline.GetIterator();
		oIterator.SetOffset(m_CursorOnSpline);
		Vector3 oSplinePos = oIterator.GetPosition();

		Character.transform.position = oSplinePos;

		if(m_CursorOnSpline >= oDestSpline.Length)
		{
			Character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_IN_THE_HUT;
			
			Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_HAS_ARRIVED_END);
			
			if(OnAttackHutAction != null) OnAttackHutAction(Character.characterType);
			
			CavemenSingleton.Hut.Hit(Character.ShootProperties.DamageProperties);
		}
	}
	
	public override void SpecificOnPause ()
	{
	}
		
	public override void SpecificOnResume ()
	{
	}

}
