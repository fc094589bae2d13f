/*
 * Animates HUD card objects with three per-frame effects: scaling in, scaling out, and a turn-over
 * that slides a face-down card onto the face-up card's position and flips it by squashing its X
 * scale. The public methods add a card to one of three dictionaries, and each entry holds a timer
 * and a callback. Each frame, Update advances every entry, removes the ones that have finished,
 * and only then calls their callback with the card. The three start methods call the callback with
 * null right away when given a null card. The instance puts itself in CavemenSingleton on Awake
 * and clears that slot on OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDInGameCardEffectManager : MonoBehaviour 
{
	public delegate void EffectCallback(GameObject obj);
	
	[SerializeField]
	private AnimationCurve _disappearScaleCurve = new AnimationCurve();
	[SerializeField]
	private AnimationCurve _appearScaleCurve = new AnimationCurve();
	
	/// <summary>
	/// The scale dictionaries are keyed by the card being scaled. MakeCardAppear and
	/// MakeCardDisappear clear the card from both before adding it, so a card started through them
	/// is in at most one of these dictionaries.
	/// </summary>
	private Dictionary<GameObject, ScaleEffectData> _disappearingCards = new Dictionary<GameObject, ScaleEffectData>();
	private Dictionary<GameObject, ScaleEffectData> _appearingCards = new Dictionary<GameObject, ScaleEffectData>();
	/// <summary>
	/// Keyed by the face-up card, not the face-down one, so lookups for turn-overs must pass the
	/// face-up object.
	/// </summary>
	private Dictionary<GameObject, TurnOverEffectData> _turnOverCards = new Dictionary<GameObject, TurnOverEffectData>();
	
	[SerializeField]
	private float _disappearDuration = 0.5f;
	[SerializeField]
	private float _appearDuration = 0.5f;
	[SerializeField]
	private float _turnOverDuration = 0.5f;
	[SerializeField]
	private float _movingDuration = 0.8f;

	// --- MonoBehaviour Methods ---

	private void Awake() 
	{
		CavemenSingleton.HUDInGameCardEffectManager = this;
	}
	
	private void OnDestroy() 
	{
		CavemenSingleton.HUDInGameCardEffectManager = null;
	}
	
	private void Update() 
	{
		// The keys are copied first because callbacks may start or cancel effects, and changing a
		// dictionary while looping over its Keys throws InvalidOperationException.
		List<GameObject> keysFromAppear 	= new List<GameObject>(_appearingCards.Keys);
		List<GameObject> keysFromDisappear  = new List<GameObject>(_disappearingCards.Keys);
		List<GameObject> keysFromTurnOver	= new List<GameObject>(_turnOverCards.Keys);
		
		foreach (GameObject key in keysFromAppear)
		{
			ScaleEffectData data;
			// An earlier callback in this same frame may already have removed this key, so missing
			// entries are skipped.
			if (!_appearingCards.TryGetValue(key, out data))
			{
				continue;
			}
			bool transitionIsOver = UpdateScale(key, data, _appearScaleCurve, _appearDuration);
			
			if (transitionIsOver == true)
			{
				// The entry is removed before the callback runs, so the callback can start a new
				// effect on the same card without Add throwing on a duplicate key.
				_appearingCards.Remove(key);
				data.TriggerCallback(key);
			}
		}
		
		foreach (GameObject key in keysFromDisappear)
		{
			ScaleEffectData data;
			if (!_disappearingCards.TryGetValue(key, out data))
			{
				continue;
			}
			bool transitionIsOver = UpdateScale(key, data, _disappearScaleCurve, _disappearDuration);
			
			if (transitionIsOver == true)
			{
				_disappearingCards.Remove(key);
				data.TriggerCallback(key);
			}
		}
		
		foreach (GameObject key in keysFromTurnOver)
		{
			TurnOverEffectData data;
			if (!_turnOverCards.TryGetValue(key, out data))
			{
				continue;
			}
			
			bool transitionIsOver = UpdateTurnOverEffect(data);
			
			if (transitionIsOver == true)
			{
				_turnOverCards.Remove(key);
				data.TriggerCallback(key);
			}
		}
	}

	// --- Public Methods ---

	public void MakeCardAppear(GameObject card, EffectCallback callback)
	{
		if (card == null)
		{
			if(callback != null)
			{
				callback(null);
			}
			return;
		}
		// ResetObject drops any pending scale effect on the card without calling its callback, so
		// the replaced effect's callback never fires.
		if (this._appearingCards.ContainsKey(card) == true)
		{
			ResetObject(card);
		}
		if (this._disappearingCards.ContainsKey(card) == true)
		{
			ResetObject(card);
		}
		ScaleEffectData data = new ScaleEffectData(callback);
		
		this._appearingCards.Add(card, data);
	}
	
	public void MakeCardDisappear(GameObject card, EffectCallback callback)
	{
		if (card == null)
		{
			if(callback != null)
			{
				callback(null);
			}
			return;
		}
		if (this._appearingCards.ContainsKey(card) == true)
		{
			ResetObject(card);
		}
		if (this._disappearingCards.ContainsKey(card) == true)
		{
			ResetObject(card);
		}
		ScaleEffectData data = new ScaleEffectData(callback);
		
		this._disappearingCards.Add(card, data);
	}
	
	public void TurnOverEffect(GameObject cardFaceDown, GameObject cardFaceUp, float turnOverDelay, EffectCallback callback)
	{
		if (cardFaceDown == null || cardFaceUp == null)
		{
			if(callback != null)
			{
				callback(null);
			}
			
			return;
		}
		
		// ResetObject only touches the scale dictionaries, so the explicit Remove is what keeps
		// the Add below from throwing. The old callback is discarded.
		if (this._turnOverCards.ContainsKey(cardFaceUp) == true)
		{
			ResetObject(cardFaceUp);
			this._turnOverCards.Remove(cardFaceUp);
		}
		
		// The face-up card stays hidden until UpdateTurnOver passes the halfway point of the flip.
		cardFaceUp.SetActive(false);
		cardFaceUp.transform.localScale = Vector3.one;
		
		// Both positions are captured now, so the face-down card moves from where it is at this
		// call to where the face-up card is at this call.
		TurnOverEffectData data = new TurnOverEffectData(
			cardFaceDown, 
			cardFaceUp, 
			cardFaceDown.transform.position, 
			cardFaceUp.transform.position, 
			turnOverDelay, 
			callback);
		
		this._turnOverCards.Add(cardFaceUp, data);
	}
	
	/// <summary>
	/// Only the direction changes and the timer then counts down from its current value. An unknown
	/// or null key does nothing, and the callback is not called.
	/// </summary>
	public void ReverseTurnOverEffect(GameObject key, EffectCallback callback)
	{
		if (key == null)
		{
			return;
		}

		if (this._turnOverCards.ContainsKey(key) == true)
		{
			TurnOverEffectData turnOverEffectData = this._turnOverCards[key];
			turnOverEffectData.Callback = callback;
			turnOverEffectData.Reverse = true;
		}
	}
	
	public void ResetObject(GameObject card)
	{
		if (card == null)
		{
			return;
		}
		
		if(this._disappearingCards.ContainsKey(card) == true)
		{
			this._disappearingCards.Remove(card);
		}
		if(this._appearingCards.ContainsKey(card) == true)
		{
			this._appearingCards.Remove(card);
		}
	}
	
	/// <summary>
	/// The entries are removed here rather than in Update, so their callbacks never run. For a
	/// turn-over, the face-up card is hidden and its scale reset, while the face-down card is left
	/// where it is.
	/// </summary>
	public void ForceEndTransitionWithoutCallBack(GameObject card)
	{
		if (card == null)
		{
			return;
		}
		
		if (this._disappearingCards.ContainsKey(card) == true)
		{
			if (this._disappearingCards[card] != null)
			{
				this._disappearingCards[card].Timer = 0f;
				this._disappearingCards[card].Callback = null;
			}

			this._disappearingCards.Remove(card);
		}

		if (this._appearingCards.ContainsKey(card) == true)
		{
			if (this._appearingCards[card] != null)
			{
				this._appearingCards[card].Timer = 0f;
				this._appearingCards[card].Callback = null;
			}

			this._appearingCards.Remove(card);
		}	

		if (this._turnOverCards.ContainsKey(card))
		{
			if (this._turnOverCards[card] != null)
			{
				TurnOverEffectData data = this._turnOverCards[card];
				data.Timer = 0f;
				data.Callback = null;
				

				if (data.FaceUpCard != null)
				{
					data.FaceUpCard.transform.localScale = Vector3.one;
					data.FaceUpCard.SetActive(false);
				}

			}

			this._turnOverCards.Remove(card);
		}
	}
	
	public void ChangeCallback(GameObject card, EffectCallback callback)
	{
		if (card == null)
		{
			return;
		}
		
		ScaleEffectData cardData;

		// Because of short-circuiting, the disappearing dictionary is searched only when the card
		// is not appearing. Turn-over entries are never changed here.
		if (!this._appearingCards.TryGetValue(card, out cardData) && !this._disappearingCards.TryGetValue(card, out cardData))
		{
			return;
		}
		
		cardData.Callback = callback;
	}
	
	public bool IsInTransition(GameObject card)
	{
		if (card == null)
		{
			return false;
		}
		
		return this._disappearingCards.ContainsKey(card) || this._appearingCards.ContainsKey(card) || this._turnOverCards.ContainsKey(card);
	}
	
	// --- Update Effect Methods ---

	private bool UpdateScale(GameObject card, ScaleEffectData cardData, AnimationCurve curve, float duration)
	{
		// Example: duration 0.5, timer 0.4, deltaTime 0.2. The timer becomes 0.6, so ready is
		// true, then it is clamped to 0.5 and the curve is read at 1. The scale is clamped to the
		// range 0.001 to 2, so it never reaches exactly zero.
		cardData.Timer += Time.deltaTime;
		
		bool ready = cardData.Timer >= duration;
		cardData.Timer = Mathf.Clamp(cardData.Timer, 0f, duration);
		
		float percentTime = cardData.Timer / duration;
		float scale = curve.Evaluate(percentTime);
		
		scale = Mathf.Clamp(scale, 0.001f, 2.0f);
		
		card.transform.localScale = new Vector3(scale, scale, scale);
		
		return ready;
	}
	
	private bool UpdateTurnOverEffect(TurnOverEffectData cardData)
	{
		if (cardData.Reverse == true)
		{
			cardData.Timer -= Time.deltaTime;
			
			if (cardData.Timer < 0f)
			{
				cardData.Timer = 0f;
			}
		}
		else
		{
			cardData.Timer += Time.deltaTime;
		}
		
		
		// UpdateTurnOver is placed first in the && so it runs every frame. With `ready && ...` it
		// would be skipped while the move was unfinished.
		bool ready = this.UpdateTurnOverMoving(cardData);

		ready = this.UpdateTurnOver(cardData) && ready;
		
		// Going forward, the effect ends when both the move and the flip are complete. In reverse,
		// it ends only once the timer has counted back to zero.
		return cardData.Reverse == false ? ready : cardData.Timer <= 0f;
	}

	private bool UpdateTurnOverMoving(TurnOverEffectData cardData)
	{
		// Returning early leaves the shared timer unclamped, so it can keep growing past the move
		// duration to drive the flip.
		if (cardData.Timer >= this._movingDuration)
		{
			return true;
		}

		bool ready = cardData.Timer >= this._movingDuration;
		cardData.Timer = Mathf.Clamp(cardData.Timer, 0.0f, this._movingDuration);

		float percent = cardData.Timer / this._movingDuration;
		Vector3 newPos = Vector3.Lerp(cardData.FromPosition, cardData.ToPosition, percent);

		cardData.FaceDownCard.transform.position = newPos;

		return ready;
	}

	private bool UpdateTurnOver(TurnOverEffectData cardData)
	{
		if (cardData.Timer < cardData.TurnOverDelay)
		{
			return false;
		}

		// Example: delay 0.3, flip duration 0.5, timer 0.65. That gives turnOverTimer 0.35 and
		// percent 0.7, so the face-up card is shown at X scale (0.7-0.5)*2 = 0.4. At percent 0.25,
		// the face-down card would be at X scale 1-0.5 = 0.5.
		float turnOverTimer = cardData.Timer - cardData.TurnOverDelay;

		bool ready = turnOverTimer >= this._turnOverDuration;
		turnOverTimer = Mathf.Clamp(turnOverTimer, 0.0f, this._turnOverDuration);

		float percent = turnOverTimer / this._turnOverDuration;

		// The cards swap at the halfway point. The else branch swaps them back when a reversed
		// timer drops under half.
		if (percent > 0.5f && cardData.FaceDownCardVisible)
		{
			cardData.FaceDownCard.SetActive (false);
			cardData.FaceUpCard.SetActive(true);

			cardData.FaceDownCardVisible = false;
		}
		else if (percent <= 0.5f && !cardData.FaceDownCardVisible)
		{
			cardData.FaceUpCard.SetActive(false);
			cardData.FaceDownCard.SetActive(true);

			cardData.FaceDownCardVisible = true;
		}

		GameObject obj = null;
		float scale = 1f;
		if (cardData.FaceDownCardVisible)
		{
			obj = cardData.FaceDownCard;
			scale = 1 - percent * 2;
		}
		else
		{
			obj = cardData.FaceUpCard;
			scale = (percent - 0.5f) * 2;
		}
		// Only X is squashed, which makes the card look like it is rotating edge-on. Y and Z stay
		// at 1.
		Vector3 newScale = new Vector3 (scale, 1f, 1f);

		obj.transform.localScale = newScale;

		return ready;
	}
	
	// --- Classes ---
	
	private class ScaleEffectData 
	{
		public ScaleEffectData(EffectCallback callback)
		{
			this.Callback = callback;
			this.Timer = 0f;
		}
		
		public float Timer { get; set; }
		public EffectCallback Callback { get; set; }
		
		public void TriggerCallback(GameObject obj)
		{
			if (this.Callback != null)
			{
				this.Callback(obj);
			}
		}
	}
	
	private class TurnOverEffectData
	{
		public TurnOverEffectData(GameObject faceDownCard, GameObject faceUpCard, Vector3 fromPos, Vector3 toPos, float turnOverDelay, EffectCallback callback)
		{
			this.Callback = callback;
			this.Timer = 0f;
			this.FaceDownCardVisible = true;

			this.FaceDownCard = faceDownCard;
			this.FaceUpCard = faceUpCard;
			this.FromPosition = fromPos;
			this.ToPosition = toPos;
			this.TurnOverDelay = turnOverDelay;
		}
		
		public float Timer { get; set; }
		public EffectCallback Callback { get; set; }
		public bool FaceDownCardVisible { get; set; }
		public GameObject FaceDownCard { get; set; }
		public GameObject FaceUpCard { get; set; }
		public Vector3 FromPosition { get; set; }
		public Vector3 ToPosition { get; set; }
		public float TurnOverDelay { get; set; }
		/// <summary>
		/// Defaults to false. ReverseTurnOverEffect is the only place shown that sets it.
		/// </summary>
		public bool Reverse { get; set; }

		public void TriggerCallback(GameObject obj)
		{
			if (this.Callback != null)
			{
				this.Callback(obj);
			}
		}
	}
}
