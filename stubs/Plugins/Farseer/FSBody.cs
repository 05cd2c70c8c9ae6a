// Stand-in for the Farseer physics port's FSBody: a 2-D body holding its position, angle and motion (no simulation runs).
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
	public delegate bool OnCollisionEventHandler(FSFixture fixtureA, FSFixture fixtureB, Contacts.Contact contact);

	public class FSBody
	{
		public FVector2 Position;
		public float Rotation;
		public FVector2 LinearVelocity;
		public float AngularVelocity;

		public event OnCollisionEventHandler OnCollision;

		public void SetTransform(FVector2 position, float angle)
		{
			Position = position;
			Rotation = angle;
		}

		public void ResetDynamics()
		{
			LinearVelocity = new FVector2(0f, 0f);
			AngularVelocity = 0f;
		}
	}
}
