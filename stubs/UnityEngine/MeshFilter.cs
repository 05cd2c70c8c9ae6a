// Stand-in for the game engine's MeshFilter (UnityEngine API): holds the mesh a renderer draws.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// Reading mesh gives this filter its own copy of the shared mesh (or a new empty one), as the engine does.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh { owner = this };
				else if (sharedMesh.owner != this) { Mesh m = (Mesh)sharedMesh.CloneAsset(); m.name = sharedMesh.name + " Instance"; m.owner = this; sharedMesh = m; }
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}
}
