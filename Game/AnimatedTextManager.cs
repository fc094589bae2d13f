/*
 * Shows short animated text labels taken from pooled prefabs, one cyclic pool per style id listed
 * in the inspector. WriteText gets an instance from the style's pool, places it at an offset under
 * a target transform, sets its text and launches its TextStyleController. When that controller
 * raises its static finished event, OnFinishedAllAnimations clears and hides the label and calls
 * DisposeInstance on the same style's pool. Start must run before any WriteText call, because it
 * starts the pools and registers this manager on CavemenSingleton.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AnimatedTextManager : MonoBehaviour {

	#region Members

	[SerializeField] private List<PoolById> _textStyleControllerById = new List<PoolById>();

	#endregion

	#region MonoBehaviour Methods

	void Start () 
	{
		foreach(PoolById p in _textStyleControllerById)
		{
			// Each pool is started with this object and the basic activate and deactivate
			// callbacks from Pool.
			p.GetPool().Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		}
			

		// The event is static, so this handler runs for every TextStyleController finished through
		// Launch; OnDestroy removes it so a destroyed manager is not called.
		TextStyleController.OnTextStyleControllerFinishedEvent += OnFinishedAllAnimations;

		CavemenSingleton.AnimatedTextManager = this;
	}

	void OnDestroy()
	{
		TextStyleController.OnTextStyleControllerFinishedEvent -= OnFinishedAllAnimations;
	}

	#endregion

	#region Methods

	public void WriteText(string text, string styleId, Transform transform)
	{
		WriteText(text,styleId,transform,false,new Vector3(0,0,0));
	}

	public void WriteText(string text, string styleId, Transform transform, Vector3 offset)
	{
		WriteText(text,styleId,transform,false, offset);
	}

	public void WriteText(string text, string styleId, Transform transform, bool followTransform)
	{
		WriteText(text,styleId,transform,followTransform,new Vector3(0,0,0));
	}

	public void WriteText(string text, string styleId, Transform transform, bool followTransform, Vector3 offset)
	{
        CyclicPoolWrapper pool = GetPoolById(styleId);
		GameObject newItem    = pool.GetInstance();
		
		if(newItem.GetComponent<TextStyleController>() == null){
			Debug.Log("The GameObject isn't a TextStyleController ! ");
		}
		
		// Parenting first makes the offset below local to the target, so it overrides the world
		// position set just before.
		newItem.transform.parent        = transform;
		newItem.transform.position      = transform.position;
        newItem.transform.localPosition = offset;
        // Takes the first UILabel, inactive ones included; an instance with none throws here.
        newItem.GetComponentsInChildren<UILabel>(true)[0].enabled = true;
        newItem.GetComponentsInChildren<UILabel>(true)[0].text    = text;
		newItem.GetComponent<TextStyleController>().Launch(styleId);

		// Reparenting to this manager keeps the world position, so the text stays where it
		// appeared instead of moving with the target.
		if (followTransform == false)
		{
			newItem.transform.parent	= gameObject.transform;
		}
			

	}


	public void WriteText(string keyLoc,string text, string styleId, Transform transform)
	{
		WriteText(keyLoc,text,styleId,transform,new Vector3(0,0,0));
	}

	public void WriteText(string keyLoc,string text, string styleId, Transform transform, Vector3 offset)
	{
        CyclicPoolWrapper pool = GetPoolById(styleId);
		GameObject newItem    = pool.GetInstance();
		if(newItem.GetComponent<TextStyleController>() == null){
			Debug.Log("The GameObject isn't a TextStyleController ! ");
		}
		newItem.transform.parent        = transform;
		newItem.transform.position      = transform.position;
        newItem.transform.localPosition = offset;

        // This localized variant always detaches the item afterwards, and it appends text to the
        // label's existing text rather than replacing it.
        newItem.GetComponentInChildren<UILabelValbezo>().enabled = true;
        newItem.GetComponentInChildren<UILabelValbezo>().KeyLoc = keyLoc;
        newItem.GetComponentInChildren<UILabelValbezo>().text += text;
		newItem.GetComponent<TextStyleController>().Launch(styleId);
		newItem.transform.parent	= gameObject.transform;
	}
		
	/// <summary>
	/// A UILabelValbezo takes precedence over a plain UILabel; the label found has its key or text
	/// cleared, its transform reset to this manager's scale and position, and is disabled before
	/// the pool disposes an instance.
	/// </summary>
	public void OnFinishedAllAnimations(GameObject go, string styleId)
	{
		if (go.GetComponentInChildren<UILabelValbezo>() != null) {

			go.GetComponentInChildren<UILabelValbezo>().KeyLoc = string.Empty;
			go.GetComponentInChildren<UILabelValbezo>().transform.localScale = gameObject.transform.localScale;
			go.GetComponentInChildren<UILabelValbezo>().transform.position = gameObject.transform.position;
			go.GetComponentInChildren<UILabelValbezo>().transform.localPosition = gameObject.transform.localPosition;

			go.GetComponentInChildren<UILabelValbezo>().enabled = false;

		} else if (go.GetComponentInChildren<UILabel>() != null) {

			go.GetComponentInChildren<UILabel>().text = string.Empty;
			go.GetComponentInChildren<UILabel>().transform.localScale = gameObject.transform.localScale;
			go.GetComponentInChildren<UILabel>().transform.position = gameObject.transform.position;
			go.GetComponentInChildren<UILabel>().transform.localPosition = gameObject.transform.localPosition;

			go.GetComponentInChildren<UILabel>().enabled = false;

		} else{
			Debug.Log ("AnimatedTextManager : The prefab doesn't contain an UILabel or an UILabelValbezo");
		}			

        GetPoolById(styleId).DisposeInstance();
    }

    /// <summary>
    /// Returns the first pool whose style id matches exactly, or null if none does; callers use the
    /// result without a null check.
    /// </summary>
    public CyclicPoolWrapper GetPoolById(string id)
    {
        foreach (PoolById p in _textStyleControllerById)
        {
            if (p.GetStyleId().Equals(id))
            {
                return p.GetPool();
            }
        }
        return null;
    }

    #endregion

    #region

    [System.Serializable] private class PoolById
    {
        [SerializeField]
        private string _styleId;
        [SerializeField]
        private CyclicPoolWrapper _pool;

        public string GetStyleId()
        {
            return _styleId;
        }

        public CyclicPoolWrapper GetPool()
        {
            return _pool;
        }
    }

    #endregion
}
