/*
 * Exposes one inspector-assigned Material on a GameObject for other code to read.
 */
using UnityEngine;

public class RingDesignMaterialPointer : MonoBehaviour {

    public Material material;

}
