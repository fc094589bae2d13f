// Stand-in for the Unity engine's Renderer, MeshRenderer and SkinnedMeshRenderer: they hold their materials (a renderer's own copy made on first use of `material(s)`, as the engine does) and draw nothing.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool _enabled = true;
		private Material[] _materials = new Material[0];
		// Which slots hold this renderer's own copy (made by `material`/`materials` or assigned through them).
		private bool[] _owned = new bool[0];

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		// Nothing is batched here.
		public bool isPartOfStaticBatch
		{
			get { return false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set
			{
				_materials = value != null ? (Material[])value.Clone() : new Material[0];
				_owned = new bool[_materials.Length];
			}
		}

		// The first material, as it stands.
		public Material sharedMaterial
		{
			get { return _materials.Length == 0 ? null : _materials[0]; }
		}

		// The first material, copied for this renderer the first time it is asked for.
		public Material material
		{
			get
			{
				if (_materials.Length == 0)
				{
					return null;
				}
				MakeOwn(0);
				return _materials[0];
			}
			set
			{
				Material[] materials = (Material[])_materials.Clone();
				bool[] owned = (bool[])_owned.Clone();
				if (materials.Length == 0)
				{
					materials = new Material[1];
					owned = new bool[1];
				}
				materials[0] = value;
				owned[0] = true;
				_materials = materials;
				_owned = owned;
			}
		}

		// All the materials, each copied for this renderer the first time; the array itself is a copy.
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < _materials.Length; i++)
				{
					MakeOwn(i);
				}
				return (Material[])_materials.Clone();
			}
			set
			{
				_materials = value != null ? (Material[])value.Clone() : new Material[0];
				_owned = new bool[_materials.Length];
				for (int i = 0; i < _owned.Length; i++)
				{
					_owned[i] = true;
				}
			}
		}

		private void MakeOwn(int index)
		{
			if (_owned[index])
			{
				return;
			}
			// New arrays rather than writing into the old ones, which a copied renderer may share.
			Material[] materials = (Material[])_materials.Clone();
			bool[] owned = (bool[])_owned.Clone();
			Material shared = materials[index];
			if (shared != null)
			{
				Material copy = new Material(shared);
				copy.name = shared.name + " (Instance)";
				materials[index] = copy;
			}
			owned[index] = true;
			_materials = materials;
			_owned = owned;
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
