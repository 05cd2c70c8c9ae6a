/*
 * Brightens the left or right lane line to show which lane the surfer occupies, once gameplay has
 * started. The lane is read from the surfer's strafe value each frame, and materials change only
 * when it differs from the previous frame.
 */
using UnityEngine;

public class LaneLines : MonoBehaviour {
    public Surfer surfer;
	public GameObject leftLane;
	public GameObject rightLane;
    public GameObject centerLeft;
    public GameObject centerRight;
    public Material normalMaterial;
    public Material brightMaterial;
    bool hasStarted = false;
    /// <summary>
    /// Starts at 0, so no material is assigned until the lane first differs from 0.
    /// </summary>
    int prevLane = 0;
    void OnEnable() {
        Messenger.AddListener(GameMsg.GameplayStart, OnGameplayStart);
    }
    void OnDisable() {
        Messenger.RemoveListener(GameMsg.GameplayStart, OnGameplayStart);
    }
    void OnGameplayStart() {
        hasStarted = true;
    }
    void Update () {
        if (!hasStarted) {
            return;
        }

        int currentLane = Game.Instance.GetLaneFromStrafe(surfer.strafe);
        if (currentLane != prevLane) {
            // Lane -1 lights the left line, 1 the right, and 0 neither; any other value changes no
            // material but still updates prevLane.
            switch (currentLane) {
                case -1:
                    leftLane.renderer.material = brightMaterial;
                    rightLane.renderer.material = normalMaterial;
                    
                    break;
                case 0:
                    leftLane.renderer.material = normalMaterial;
                    rightLane.renderer.material = normalMaterial;
                    
                    break;
                case 1:
                    leftLane.renderer.material = normalMaterial;
                    rightLane.renderer.material = brightMaterial;
                    
                    break;
             }
            prevLane = currentLane;
        }
	}
}
