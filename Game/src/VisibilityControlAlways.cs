/*
 * Registers this transform and a VectorLine with the VectorManager, draws the line once, then
 * turns the line's renderer on or off as this component is enabled or disabled.
 */
using UnityEngine;
// visiblity example using a monobehaviour attached to the object you want to control
// visibility handling is done in OnEnable and OnDisable
public class VisibilityControlAlways : MonoBehaviour {
	
	/// <summary>
	/// Set by VisibilitySetup; its i field indexes the manager's vectorLines2, transforms and
	/// isVisible2 arrays.
	/// </summary>
	RefInt m_objectNumber;
	
	public RefInt objectNumber {
		get { return m_objectNumber; }
	}
	/// <summary>
	/// Once true, enabling or disabling no longer touches the renderer.
	/// </summary>
	public bool destroyed;
	
	bool setup;
	
	
	public void Setup( VectorLine line ) {
	
		// Returning here leaves setup false, so OnEnable and OnDisable do nothing.
		if( !VectorManager.use ) {
			Debug.LogError("The VectorManager script must be attached to an object in the scene");
			return;
		}
	
		VectorManager.use.VisibilitySetup( transform, line, out m_objectNumber );
		
		VectorManager.use.isVisible2[ m_objectNumber.i ] = true;

		if( VectorManager.useDrawLine3D ) {
			Vector.DrawLine3D( VectorManager.use.vectorLines2[ m_objectNumber.i ], VectorManager.use.transforms[ m_objectNumber.i ] );
		} else {
			Vector.DrawLine( VectorManager.use.vectorLines2[ m_objectNumber.i ], VectorManager.use.transforms[ m_objectNumber.i ] );
		}
		
		setup = true;
	}
	
	void OnDisable() {
		// All the checks are needed: before Setup the index is unset, and the line's vectorObject
		// may be missing.
		if( !destroyed && VectorManager.use && setup && VectorManager.use.vectorLines2[ m_objectNumber.i ].vectorObject ) VectorManager.use.vectorLines2[ m_objectNumber.i ].vectorObject.renderer.enabled = false;
	}

	void OnEnable() {
		if( !destroyed && VectorManager.use && setup && VectorManager.use.vectorLines2[ m_objectNumber.i ].vectorObject) VectorManager.use.vectorLines2[ m_objectNumber.i ].vectorObject.renderer.enabled = true;
	}
	
}
