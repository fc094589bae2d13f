/*
 * Places pooled arrow objects on scene targets under a string name and returns them to the pool
 * when that name is stopped. StartEffect takes one arrow per ArrowEffectData, parents it to the
 * data's Target and records the arrows in _runningEffectByName. StopEffect and StopAllEffect hand
 * those lists to DisposList. Awake publishes the manager through CavemenSingleton so tutorials can
 * reach it, and Start sets up the pool with the basic activate and deactivate functions.
 */
using UnityEngine;
using System.Collections.Generic;

public class FeedbackArrowManager : MonoBehaviour 
{
	private class ArrowEffect
	{
		private List<GameObject> _arrowsList;
		public ArrowEffect(List<GameObject> arrowsList)
		{
			_arrowsList = arrowsList;
		}
		public List<GameObject> EndEffect()
		{
			return _arrowsList;
		}
	}
	/// <summary>
	/// Maps each running effect name to the arrows placed for it; a name appears at most once.
	/// </summary>
	private Dictionary<string, List<GameObject>> _runningEffectByName = new Dictionary<string, List<GameObject>>();
	[SerializeField]
	private Pool _arrowPool;
	public void StartEffect(string effectName, List<ArrowEffectData> dataList)
	{
		// Restarting a running name first returns its old arrows, which also keeps the Add at the
		// end from throwing on a duplicate key.
		if (_runningEffectByName.ContainsKey(effectName))
		{
			StopEffect(effectName);
		}
		List<GameObject> arrowsList = new List<GameObject>();
		foreach(ArrowEffectData data in dataList)
		{
			GameObject arrow = _arrowPool.GetInstance();
			// A null from the pool skips that data entry, so the stored list can be shorter than
			// dataList.
			if(arrow != null)
			{
				arrow.SetActive(true);
				// The arrow and all its children take the target's layer.
				SetObjectLayer(arrow, data.Target.gameObject.layer);
				arrow.transform.parent = data.Target;
				arrow.transform.position = data.Target.position + data.Offset;
				// The arrow is aimed before OffsetTarget is added, so that shift moves the arrow
				// without changing the direction it points.
				arrow.transform.LookAt(data.Target, -Vector3.right);
				arrow.transform.position += data.OffsetTarget;
				// Set after parenting, so Size is relative to the target's own scale.
				arrow.transform.localScale = new Vector3(data.Size, data.Size, data.Size);
				arrowsList.Add(arrow);
			}
		}
		_runningEffectByName.Add(effectName, arrowsList);
	}
	private void SetObjectLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform[] transforms = go.GetComponentsInChildren<Transform>();
		foreach(Transform tr in transforms)
		{
			tr.gameObject.layer = layer;
		}
	}
	public void StopEffect(string effectName)
	{
		if (!_runningEffectByName.ContainsKey(effectName))
		{
			return;
		}
		DisposList(_runningEffectByName[effectName]);
		_runningEffectByName.Remove(effectName);
	}
	public void StopAllEffect()
	{
		foreach(KeyValuePair<string, List<GameObject>> pair in _runningEffectByName)
		{
			DisposList(pair.Value);
		}
		// Cleared after the loop because removing entries while enumerating the dictionary would
		// throw.
		_runningEffectByName.Clear();
	}
	private void DisposList(List<GameObject> arrowsList)
	{
		foreach(GameObject go in arrowsList)
		{
			// Reparented to the manager before pooling, so a pooled arrow no longer follows its
			// former target or gets destroyed with it.
			go.transform.parent = transform;
			_arrowPool.DisposeInstance(go);
		}
	}
    void Awake() 
	{
		CavemenSingleton.FeedbackArrowManager = this;
	}
    void OnDestroy()
    {
        CavemenSingleton.FeedbackArrowManager = null;
    }

    void Start() 
	{
		_arrowPool.Start(gameObject, Pool.ActivateBasicFunction, null, Pool.DeactivateBasicFunction);
	}
}
