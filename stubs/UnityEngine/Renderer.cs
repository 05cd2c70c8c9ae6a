// Stand-in for the game engine's Renderer (UnityEngine API): material, visibility flags and world bounds; draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		// Enabled, active, and its bounds are at least partly inside some enabled camera's view.
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (Camera c in Camera.allCameras) if (c.Sees(b)) return true;
				return false;
			}
		}
		public Material sharedMaterial { get; set; }

		// Reading material gives this renderer its own copy of the shared material, as the engine does.
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m == null || m.owner == this) return m;
				return sharedMaterial = new Material(m) { owner = this, name = m.name + " (Instance)" };
			}
			set { sharedMaterial = value; }
		}

		// The world-space box around the mesh's local bounds as placed by the transform.
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Mesh mesh = mf != null ? mf.sharedMesh : null;
				return mesh == null ? new Bounds(transform.position, Vector3.zero) : mesh.bounds.Transformed(transform.localToWorldMatrix);
			}
		}
	}

	public class MeshRenderer : Renderer { }
}
