// Stand-in for the game engine's Rigidbody (UnityEngine API): holds its mass and velocity; nothing is simulated.
namespace UnityEngine
{
	public sealed class Rigidbody : Component
	{
		public float mass { get; set; } = 1f;
		public Vector3 velocity { get; set; }

		// A continuous force over one physics step changes the velocity by F/m * dt.
		public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
	}
}
