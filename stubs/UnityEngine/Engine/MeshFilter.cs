// Stand-in for the Unity engine's MeshFilter: holds the mesh of its object; `mesh` gives the filter its own copy on first use, as the engine does.
using System;

namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private Mesh _mesh;
		private bool _owned;

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set
			{
				_mesh = value;
				_owned = false;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (_mesh == null)
				{
					_mesh = new Mesh();
					_owned = true;
				}
				else if (!_owned)
				{
					Mesh copy = new Mesh();
					copy.CopyFrom(_mesh);
					copy.name = _mesh.name + " Instance";
					_mesh = copy;
					_owned = true;
				}
				return _mesh;
			}
			set
			{
				_mesh = value;
				_owned = true;
			}
		}
	}
}
