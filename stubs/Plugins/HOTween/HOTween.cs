// Stand-in for the HOTween tweening plug-in's namespace Holoville.HOTween, which the game imports without calling anything in it.
namespace Holoville.HOTween
{
	public static class HOTween
	{
	}
}
