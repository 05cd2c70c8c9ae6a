// Stand-in for the Farseer physics port's FSHelper: conversions between engine and physics vectors.
using Microsoft.Xna.Framework;
using UnityEngine;

namespace FarseerPhysics
{
	public static class FSHelper
	{
		public static FVector2 Vector3ToFVector2(Vector3 v)
		{
			return new FVector2(v.x, v.y);
		}
	}
}
