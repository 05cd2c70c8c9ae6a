/*
 * Shows the assigned Thruster's own Mesh by registering with it in Start.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class ThrusterClone : MonoBehaviour {
    public Thruster thrusterParent;

	void Start () {
        thrusterParent.RegisterClone(this);
	}

    public void SetMesh(Mesh mesh){
        GetComponent<MeshFilter>().mesh = mesh;
    }
}
