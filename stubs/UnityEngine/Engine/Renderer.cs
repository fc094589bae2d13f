// Stand-in for the Unity engine's Renderer, MeshRenderer and SkinnedMeshRenderer: they hold their materials (a renderer's own copy made on first use of `material(s)`, as the engine does) and draw nothing.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material[] m_Materials = new Material[0];
		// Which slots hold this renderer's own copy (made by `material`/`materials` or assigned through them).
		private bool[] m_Owned = new bool[0];

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// Nothing is batched here.
		public bool isPartOfStaticBatch
		{
			get { return false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
				m_Owned = new bool[m_Materials.Length];
			}
		}

		// The first material, copied for this renderer the first time it is asked for.
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
				{
					return null;
				}
				MakeOwn(0);
				return m_Materials[0];
			}
			set
			{
				Material[] materials = (Material[])m_Materials.Clone();
				bool[] owned = (bool[])m_Owned.Clone();
				if (materials.Length == 0)
				{
					materials = new Material[1];
					owned = new bool[1];
				}
				materials[0] = value;
				owned[0] = true;
				m_Materials = materials;
				m_Owned = owned;
			}
		}

		// All the materials, each copied for this renderer the first time; the array itself is a copy.
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
				{
					MakeOwn(i);
				}
				return (Material[])m_Materials.Clone();
			}
			set
			{
				m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
				m_Owned = new bool[m_Materials.Length];
				for (int i = 0; i < m_Owned.Length; i++)
				{
					m_Owned[i] = true;
				}
			}
		}

		private void MakeOwn(int index)
		{
			if (m_Owned[index])
			{
				return;
			}
			// New arrays rather than writing into the old ones, which a copied renderer may share.
			Material[] materials = (Material[])m_Materials.Clone();
			bool[] owned = (bool[])m_Owned.Clone();
			Material shared = materials[index];
			if (shared != null)
			{
				Material copy = new Material(shared);
				copy.name = shared.name + " (Instance)";
				materials[index] = copy;
			}
			owned[index] = true;
			m_Materials = materials;
			m_Owned = owned;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		// Without bones to pose, the baked mesh is the shared mesh as it stands.
		public void BakeMesh(Mesh mesh)
		{
			if (mesh == null)
			{
				throw new ArgumentNullException("mesh");
			}
			if (sharedMesh == null)
			{
				mesh.ClearData();
				return;
			}
			mesh.CopyFrom(sharedMesh);
		}
	}
}
