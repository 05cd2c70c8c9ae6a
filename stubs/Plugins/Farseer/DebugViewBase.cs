// Stand-in for Farseer's namespace FarseerPhysics.DebugView (its debug drawer), imported by the game and never called.
namespace FarseerPhysics.DebugView
{
	public abstract class DebugViewBase
	{
	}
}
