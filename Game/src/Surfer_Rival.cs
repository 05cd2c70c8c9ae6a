/*
 * Holds inspector-set references and data for a rival surfer: body and track transforms, trails,
 * wake, water cubes, ropes, jump-path mesh and material, traffic, plus an id, name and unsigned
 * score. It declares fields only and has no methods.
 */
using UnityEngine;

public class Surfer_Rival : MonoBehaviour {
	public Transform surferTransform;
	public Transform surferBodyTransform;
	public Transform trackParent;
	
	public Vector3 positionalInertia;
	
	public Vector3 offset; 
	
	public GameObject jumpPath;
	
	public Transform scoreboard;
	public string userid;
	public uint score;
	
	public WakeWaves wakeWaves;
	public TronTrail[] myTrails;
	public string username;
	
	public Mesh jumpPathMesh;
	public Material jumpPathMaterial;
	public Vector3 jumpPathSize;
	public WaterSurfaceCubes waterSurfaceCubes;
	public Material waterSurfaceCubesMaterial;
	public GameObject[] copyObjects;
	public Transform leftPuller_Player1;
	public Transform rightPuller_Player1;
	public Rope_SpheresSlack leftRope, rightRope;
	public TrafficManager trafficManager;
}
