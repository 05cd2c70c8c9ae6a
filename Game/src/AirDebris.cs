/*
 * Fills a set of SpriteCache meshes with randomly placed sprites, then sets their material
 * parameters each gameplay frame: billboard axes, a pulsing scale and a brightness driven by the
 * highway ring under the playhead. Sprite counts start from inspector fields and can be replaced
 * by the UpdateAirDebris message, which either re-initialises every cache or, given a zero count,
 * deactivates them all. Reset depends on cacheEndRings, which Start allocates. Update does nothing
 * before gameplay starts or while either count is zero.
 */
using UnityEngine;

public class AirDebris : MonoBehaviour
{
	public SpriteCache[] spriteCaches;
	public int numSprites = 500;
	public int spritesPerRing = 10;
	public UnityEngine.Vector3 lowerBound = new Vector3( 0f, 0f, 0f );
	public Vector3 upperBound = new Vector3( 0f, 0f, 0f );
	public Vector3 spriteScaleMin = new Vector3( 0.6f, 0.6f, 0.6f );
	public Vector3 spriteScaleMax = new Vector3( 0.9f, 0.9f, 0.9f );
	public int ringsAllowedExistBehindPlayer = 5;

	private int spritesPerCache;
	private int ringsPerCache;

	private int currentCache = 0;
	private int currentRing = 0;

	private bool bDone = false;

	private int[] cacheEndRings;

	private Bounds maxBounds;

	private float[] pulse = new float[8];

	private float[] randomBrightness;

	private float globalBrightness;

	private float pulseSmoothing = 0.0f;

	private bool validDataTrigger = false;

	private float[] randomSpeeds;

	void Start()
	{
		randomBrightness = new float[8];
		for ( int i = 0; i < 8; i++ )
		{
			randomBrightness[ i ] = Random.Range( 0.65f, 1f );
		}

		cacheEndRings = new int[ spriteCaches.Length ];

		// Integer division, so 500 sprites over 3 caches gives 166 each and the remainder of 2 is
		// dropped.
		spritesPerCache = numSprites / spriteCaches.Length;

		for ( int i = 0; i < spriteCaches.Length; i++ )
		{
			spriteCaches[ i ].Init( spritesPerCache );
		}

		// Whole rings per cache, so 166 sprites at 10 per ring gives 16 rings, and PopulateCache
		// adds 160 sprites to each cache.
		ringsPerCache = spritesPerCache / spritesPerRing;

		// Update assigns these bounds to every cache mesh so that culling by mesh bounds does not
		// hide the sprites.
		maxBounds = new Bounds( Vector3.zero, Vector3.one * float.MaxValue );
	}

	protected void OnEnable()
	{
		Messenger.AddListener( "GameplayStart", OnGameplayStart );
		Messenger<int, int>.AddListener( "UpdateAirDebris", OnUpdateAirDebris );
	}

	protected void OnDisable()
	{
		Messenger.RemoveListener( "GameplayStart", OnGameplayStart );
		Messenger<int, int>.RemoveListener( "UpdateAirDebris", OnUpdateAirDebris );
		CancelInvoke();
	}

	#region Events

	private void OnUpdateAirDebris( int spritesPerChunk, int spritesEachRing )
	{
		// A rebuild happens only when a count changes, so repeated messages carrying the same
		// values are ignored.
		if ( spritesPerChunk != numSprites || spritesEachRing != spritesPerRing )
		{
			numSprites = spritesPerChunk;
			spritesPerRing = spritesEachRing;

			// A zero in either count turns the debris off. That also keeps the division by
			// spritesPerRing below from ever dividing by zero.
			if ( spritesPerRing != 0 && numSprites != 0 )
			{
				for ( int i = 0; i < spriteCaches.Length; i++ )
				{
					spriteCaches[ i ].gameObject.SetActive( true );
				}
				spritesPerCache = numSprites / spriteCaches.Length;
				for ( int i = 0; i < spriteCaches.Length; i++ )
				{
					spriteCaches[ i ].Init( spritesPerCache );
				}
				ringsPerCache = spritesPerCache / spritesPerRing;
				Reset();
			}
			else
			{
				for ( int i = 0; i < spriteCaches.Length; i++ )
				{
					spriteCaches[ i ].gameObject.SetActive( false );
				}
			}
		}
	}

	private void OnGameplayStart()
	{
		if ( spritesPerRing != 0 && numSprites != 0 )
		{
			Reset();
		}
	}

	#endregion

	#region Core

	/// <summary>
	/// Adds spritesPerRing sprites for each ring in [startRing, boundRing), each with a random
	/// position in the unit cube, identity rotation, a zero vector, white and the BL quadrant, then
	/// bakes the cache. The ring range sets only the count.
	/// </summary>
	private void PopulateCache( SpriteCache cache, int startRing, int boundRing )
	{
		for ( int i = startRing; i < boundRing; i++ )
		{
			for ( int j = 0; j < spritesPerRing; j++ )
			{
				float scale = Random.Range( 0f, 1f );

				SpriteCache.TextureQuadrants texturePos = SpriteCache.TextureQuadrants.BL;
				cache.AddOne(
					new Vector3( Random.Range( 0f, 1f ), Random.Range( 0f, 1f ), Random.Range( 0f, 1f ) ),
					Quaternion.identity,
					new Vector3( 0f, 0f, 0f ),
					Color.white,
					texturePos
					);
			}

		}
		cache.Bake();
	}

	/// <summary>
	/// Multiplies m on the right by a rotation of angle radians about x (0), y (1) or z (2), mixing
	/// two columns row by row. The temporary t keeps the old value available for both new entries.
	/// Any other axis leaves m unchanged.
	/// </summary>
	void postRotate( ref Matrix4x4 m, int axis, float angle )
	{
		float c = (float)System.Math.Cos( angle );
		float s = (float)System.Math.Sin( angle );

		// apply the rotation around axis to self
		switch ( axis )
		{
			case 0:

				float t = c * m[ 0, 1 ] - s * m[ 0, 2 ];
				m[ 0, 2 ] = s * m[ 0, 1 ] + c * m[ 0, 2 ];
				m[ 0, 1 ] = t;

				t = c * m[ 1, 1 ] - s * m[ 1, 2 ];
				m[ 1, 2 ] = s * m[ 1, 1 ] + c * m[ 1, 2 ];
				m[ 1, 1 ] = t;

				t = c * m[ 2, 1 ] - s * m[ 2, 2 ];
				m[ 2, 2 ] = s * m[ 2, 1 ] + c * m[ 2, 2 ];
				m[ 2, 1 ] = t;

				t = c * m[ 3, 1 ] - s * m[ 3, 2 ];
				m[ 3, 2 ] = s * m[ 3, 1 ] + c * m[ 3, 2 ];
				m[ 3, 1 ] = t;

				break;
			case 1:

				t = c * m[ 0, 0 ] + s * m[ 0, 2 ];
				m[ 0, 2 ] = -s * m[ 0, 0 ] + c * m[ 0, 2 ];
				m[ 0, 0 ] = t;

				t = c * m[ 1, 0 ] + s * m[ 1, 2 ];
				m[ 1, 2 ] = -s * m[ 1, 0 ] + c * m[ 1, 2 ];
				m[ 1, 0 ] = t;

				t = c * m[ 2, 0 ] + s * m[ 2, 2 ];
				m[ 2, 2 ] = -s * m[ 2, 0 ] + c * m[ 2, 2 ];
				m[ 2, 0 ] = t;

				t = c * m[ 3, 0 ] + s * m[ 3, 2 ];
				m[ 3, 2 ] = -s * m[ 3, 0 ] + c * m[ 3, 2 ];
				m[ 3, 0 ] = t;

				break;
			case 2:

				t = c * m[ 0, 0 ] - s * m[ 0, 1 ];
				m[ 0, 1 ] = s * m[ 0, 0 ] + c * m[ 0, 1 ];
				m[ 0, 0 ] = t;

				t = c * m[ 1, 0 ] - s * m[ 1, 1 ];
				m[ 1, 1 ] = s * m[ 1, 0 ] + c * m[ 1, 1 ];
				m[ 1, 0 ] = t;

				t = c * m[ 2, 0 ] - s * m[ 2, 1 ];
				m[ 2, 1 ] = s * m[ 2, 0 ] + c * m[ 2, 1 ];
				m[ 2, 0 ] = t;

				t = c * m[ 3, 0 ] - s * m[ 3, 1 ];
				m[ 3, 1 ] = s * m[ 3, 0 ] + c * m[ 3, 1 ];
				m[ 3, 0 ] = t;

				break;
			default:
				break;
		}
	}

	void Update()
	{
		if ( !Game.Instance.gameplayStarted )
		{
			return;
		}

		if ( numSprites == 0 || spritesPerRing == 0 )
		{
			return;
		}

		int partIndex = 0;

		// These eight rates, like the eight randomBrightness values, are indexed per cache, so
		// spriteCaches must hold at most eight entries.
		if ( randomSpeeds == null )
		{
			randomSpeeds = new float[] {
				0.05f, -0.08f, 0.12f, -0.03f, 0.23f, -0.22f, 0.09f, -0.13f
			};
		}

		// The input stays at zero until the ring intensity has once dropped below 0.1. Nothing
		// ever clears the trigger after that.
		float currentRingIntensity = Highway.Instance.rings[ SongSync.Playhead.iCurrentRing ].intensity;
		if ( currentRingIntensity < 0.1f )
		{
			validDataTrigger = true;
		}
		if ( !validDataTrigger )
		{
			currentRingIntensity = 0.0f;
		}

		// Gives the new sample half weight. Starting from 0 with a steady input of 1, it yields
		// 0.5, 0.75 and then 0.875.
		pulseSmoothing = ( pulseSmoothing * 0.5f ) + ( currentRingIntensity * 0.5f );

		// An eight-slot history indexed by frame count modulo 8. Each cache reads a different slot
		// below, so caches pulse up to seven frames apart.
		pulse[ Time.frameCount & 7 ] = pulseSmoothing;

		// This ungated raw intensity multiplies the particle colour directly.
		float ringIntensity = Highway.Instance.rings[ SongSync.Playhead.iCurrentRing ].intensity;

		if ( SongSync.Playhead.songPos > 0.0f )
		{
			// Once the song is playing, brightness fades in by 0.01 per frame, so it reaches 1
			// after about 100 frames.
			globalBrightness = System.Math.Min( 1f, globalBrightness + 0.01f );
		}

		for ( int i = 0; i < spriteCaches.Length; i++ )
		{
			SpriteCache cache = spriteCaches[ i ];
			MeshRenderer mr = cache.GetComponent<MeshRenderer>();

			// Each cache rotates the camera matrix about z at its own speed over time. Columns 0
			// and 1, with w cleared so they act as directions, become the spinning sprite axes.
			Matrix4x4 mat = Camera.main.cameraToWorldMatrix;
			postRotate( ref mat, 2, Time.timeSinceLevelLoad * randomSpeeds[ partIndex ] * 40f );
			Vector4 cameraUp = mat.GetColumn( 0 );
			cameraUp.w = 0;
			cameraUp.Normalize();

			Vector4 cameraLeft = mat.GetColumn( 1 );
			cameraLeft.w = 0;
			cameraLeft.Normalize();

			int cellSize = 300;

			mr.material.SetVector( "cameraUp", cameraUp );
			mr.material.SetVector( "cameraLeft", -cameraLeft );
			// Scale ranges from 1 with no pulse to 4 at a smoothed intensity of 1.
			mr.material.SetFloat( "particleScale", 1 + ( 3 * pulse[ ( partIndex + Time.frameCount ) & 7 ] ) );
			mr.material.SetFloat( "particleColor", randomBrightness[ partIndex ] * globalBrightness * ringIntensity );

			Transform cameraTransform = Camera.main.transform;
			Vector3 cameraCenter = cameraTransform.position + ( cameraTransform.forward * 100f );
			mr.material.SetVector( "cameraCenter", cameraCenter / cellSize );

			cache.mesh.bounds = maxBounds;

			mr.material.SetFloat( "cellSize", cellSize );

			partIndex++;
		}
	}

	private void Reset()
	{
		bDone = false;

		for ( int i = 0; i < spriteCaches.Length; i++ )
		{
			// Cache i covers rings [i*ringsPerCache, (i+1)*ringsPerCache), so with 16 rings per
			// cache, cache 2 covers rings 32 to 47. Filling stops at the first cache whose end
			// reaches the ring count.
			int startGenRing = i * ringsPerCache;
			int boundGenRing = startGenRing + ringsPerCache;
			cacheEndRings[ i ] = boundGenRing;
			if ( boundGenRing < Highway.Instance.rings.Length )
			{
				PopulateCache( spriteCaches[ i ], startGenRing, boundGenRing );
			}
			else
			{
				//we reached the end.
				bDone = true;
				break;
			}
		}
		// Points to the first ring after all caches, which is 48 for three caches of 16 rings.
		currentRing = ( ringsPerCache * spriteCaches.Length );
		currentCache = 0;
	}

	#endregion
}
