// Stand-in for Farseer's FixedArray2: two values of one type.
namespace FarseerPhysics.Common
{
	public struct FixedArray2<T>
	{
		public T Item1;
		public T Item2;
	}
}
