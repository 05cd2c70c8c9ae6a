using FarseerPhysics;
using UnityEngine;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.DebugView;

/// <summary>
/// Sends whatever touches this physics body back to RespawnPosition. Start subscribes to the body's
/// collision event. The handler then puts fixtureB's body there with zero rotation and cleared
/// motion.
/// </summary>
public class FSRespawner : MonoBehaviour {
    public Transform RespawnPosition;
    private FSBody _body;

    void Start() {
        _body = GetComponent<FSBodyComponent>().PhysicsBody;
        _body.OnCollision += OnCollisionEvent;
    }

    bool OnCollisionEvent(FSFixture fixtureA, FSFixture fixtureB, Contact contact) {
        FSBody body = fixtureB.Body;
        FVector2 worldNormal;
        FixedArray2<FVector2> worldPoints;
        contact.GetWorldManifold(out worldNormal, out worldPoints);

        body.SetTransform(FSHelper.Vector3ToFVector2(RespawnPosition.position), 0);
        body.ResetDynamics();
        // In Farseer, returning true lets the contact go ahead.
        return true;
    }
}
