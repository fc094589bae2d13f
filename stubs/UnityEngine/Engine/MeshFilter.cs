// Stand-in for the Unity engine's MeshFilter: holds the mesh of its object; `mesh` gives the filter its own copy on first use, as the engine does.
using System;

namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private Mesh m_Mesh;
		private bool m_Owned;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_Owned = false;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
					m_Owned = true;
				}
				else if (!m_Owned)
				{
					Mesh copy = new Mesh();
					copy.CopyFrom(m_Mesh);
					copy.name = m_Mesh.name + " Instance";
					m_Mesh = copy;
					m_Owned = true;
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_Owned = true;
			}
		}
	}
}
