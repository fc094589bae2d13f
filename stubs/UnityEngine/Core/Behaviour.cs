// Stand-in for the Unity engine's Behaviour: a Component that can be enabled or disabled (a script's OnEnable/OnDisable follow).
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null || m_Destroyed || m_GameObject == null || m_GameObject.m_Building)
				{
					return;
				}
				if (value)
				{
					if (m_GameObject.m_ActiveInHierarchy && !mb.m_Live)
					{
						EngineWorld.Activate(mb);
					}
				}
				else if (mb.m_Live)
				{
					EngineWorld.Disable(mb);
				}
			}
		}
	}
}
