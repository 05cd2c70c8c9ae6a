// Stand-in for Farseer's Contact: two touching fixtures and the contact's world normal and points.
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
	public class Contact
	{
		public FSFixture FixtureA;
		public FSFixture FixtureB;
		public FVector2 Normal;
		public FixedArray2<FVector2> Points;

		public void GetWorldManifold(out FVector2 normal, out FixedArray2<FVector2> points)
		{
			normal = Normal;
			points = Points;
		}
	}
}
