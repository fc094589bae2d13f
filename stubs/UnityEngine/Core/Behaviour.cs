// Stand-in for the Unity engine's Behaviour: a Component that can be enabled or disabled (a script's OnEnable/OnDisable follow).
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
				{
					return;
				}
				_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null || _destroyed || _gameObject == null || _gameObject._building)
				{
					return;
				}
				if (value)
				{
					if (_gameObject._activeInHierarchy && !mb._live)
					{
						EngineWorld.Activate(mb);
					}
				}
				else if (mb._live)
				{
					EngineWorld.Disable(mb);
				}
			}
		}
	}
}
