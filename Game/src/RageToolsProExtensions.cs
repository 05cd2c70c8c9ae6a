using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>This class is a collection of extentions for C# types.
/// </summary>
internal static class RageToolsProExtensions
{
	public static RageSpriteFrame ContainsFrame( this List<RageSpriteFrame> frames, GameObject frameObject )
	{
		for ( int i = 0; i < frames.Count; i++ )
		{
			if ( frames[ i ].gO == frameObject )
			{
				return frames[ i ];
			}
		}
		return null;
	}

	public static RageSpriteFrame GetFrame( this List<RageSpriteFrame> Frames, string frameName )
	{
		for ( int i = 0; i < Frames.Count; i++ )
		{
			if ( Frames[ i ].gO.name == frameName )
			{
				return Frames[ i ];
			}
		}
		return null;
	}

	public static void SmartDestroy( this Object obj )
	{
		if ( obj == null ) return;
		if ( Application.isPlaying ) Object.Destroy( obj );
		else Object.DestroyImmediate( obj );
	}
}
