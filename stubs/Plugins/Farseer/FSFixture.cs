// Stand-in for the Farseer physics port's FSFixture: a shape attached to a body.
namespace FarseerPhysics.Dynamics
{
	public class FSFixture
	{
		public FSBody Body;
	}
}
