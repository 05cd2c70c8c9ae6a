/*
 * Builds a static sprite batch once. It adds a SpriteCache and gives the renderer the material. It
 * then adds one sprite per node at the ring position plus a rotated offset, using the ring
 * rotation, a scale and a color, followed by a repeat copy for each spacing. Finally it bakes the
 * cache. An array shorter than nodes has its first element used for every node.
 */
using UnityEngine;
using System.Collections;

public class BatchedSpritesRenderer : MonoBehaviour
{
	public void Init(Material mat,
	                 int[] nodes,
	                 Vector3[] offs,
	                 Vector3[] scales,
	                 Color[] colors = null,
	                 float[] repeaterSpacings = null)
	{
		StartCoroutine(InitCo(mat, nodes, offs, scales, colors, repeaterSpacings));
	}

	IEnumerator InitCo(Material mat,
	                 int[] nodes,
	                 Vector3[] offsets,
	                 Vector3[] scales,
	                 Color[] colors = null,
	                 float[] repeaterSpacings = null)
	{
		SpriteCache sc = gameObject.AddComponent<SpriteCache>();
		renderer.material = mat;

		TrackServer.Node[] rings = Highway.Instance.rings;


		Vector3 staticScale = Vector3.one;
		bool useStaticScale = false;
		// With scales null every sprite uses Vector3.one; a shorter array makes scales[0] apply to
		// all.
		if (scales != null && scales.Length < nodes.Length) {
			staticScale = scales[0];
			useStaticScale = true;
		}

		// A short color array is expanded to one copy of colors[0] per node; null colors later
		// default to white.
		if (colors != null && colors.Length < nodes.Length) {
			Color singleColor = colors[0];
			colors = new Color[nodes.Length];
			for (int i=0; i<nodes.Length; ++i) {
				colors[i] = singleColor;
			}
		}

		Vector3 staticOffset = Vector3.zero;
		bool useStaticOffset = false;
		if (offsets != null && offsets.Length < nodes.Length) {
			staticOffset = offsets[0];
			useStaticOffset = true;
		}


		// Each node makes one sprite plus one for each repeater spacing, and the capacity counts
		// both. With 10 nodes and 2 spacings that gives a capacity of 30 for 30
		// sprites.
		sc.Init(nodes.Length * (1 + (repeaterSpacings != null ? repeaterSpacings.Length : 0)));
		for (int i=0; i<nodes.Length; ++i) {
			int ringID = nodes[i];

			Quaternion quat = rings[ringID].rot;
			Vector3 ringPos = rings[ringID].pos;
			Vector3 off = useStaticOffset ? staticOffset : offsets[i];
			Vector3 pos = ringPos + quat * off;
			Vector3 scale = useStaticScale ? staticScale : scales != null ? scales[i] : Vector3.one;
			Color color = colors == null ? Color.white : colors[i];

			sc.AddOne(pos, quat, scale, color);

			if (repeaterSpacings != null) {
				for (int j=0; j<repeaterSpacings.Length; ++j) {
					// The spacing is added to the offset's z before rotation, so each copy moves
					// along the ring's local forward axis: spacing 5 puts it 5 units ahead of the
					// base sprite.
					Vector3 repeaterOff = off + new Vector3(0, 0, repeaterSpacings[j]);
					pos = ringPos + quat * repeaterOff;
					sc.AddOne(pos, quat, scale, color);
				}
			}
		}

		// Bake comes once, after every AddOne for all nodes.
		sc.Bake();

		yield return 0;
	}



}
