// Stand-in for the Farseer physics port's FVector2 (the XNA Vector2 renamed): a 2-D vector.
namespace Microsoft.Xna.Framework
{
	public struct FVector2
	{
		public float X;
		public float Y;

		public FVector2(float x, float y)
		{
			X = x;
			Y = y;
		}
	}
}
