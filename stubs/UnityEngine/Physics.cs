// Stand-in for the game engine's Physics (UnityEngine API): ray casts against the enabled colliders of active objects.
namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Ray ray = new Ray(origin, direction);
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || !c.Raycast(ray, out RaycastHit h, maxDistance)) continue;
				if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
			}
			return found;
		}
	}
}
