/*
 * Collects GameObjects for later destruction in two lists and destroys them together in KillAll.
 * QueueDeath adds to the first list unless it is flagged in use, then tries the second. KillAll
 * skips any list whose flag is set, so an object queued while a list is being processed lands in
 * the other list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeathRow {
    private static DeathRow instance;
    public List<GameObject> deathRow; // placed in currently executing, queue
    public List<GameObject> deathRow2; // if first is busy, added here, 2nd queue

    bool queueInUse = false;
    bool queue2InUse = false;

    public DeathRow() {
        // A second instance logs an error and returns before OneTimeInit, so its lists stay null.
        if (instance != null) {
			Debug.LogError("Game.cs DOH: tried to create a second singleton");
			return;
		}
		OneTimeInit();
		instance = this;
    }

    void OneTimeInit() {
        deathRow = new List<GameObject>();
        deathRow2 = new List<GameObject>();
    }

    public void QueueDeath(GameObject go) {
        if (!queueInUse) {
            queueInUse = true;
            deathRow.Add(go);
            queueInUse = false;
        }
        else if (!queue2InUse) {
            queue2InUse = true;
            deathRow2.Add(go);
            queue2InUse = false;
        }
        else {
            Debug.LogWarning("Deathrow tried to queue an object, but failed");
        }
    }

    public void KillAll() {
        // if a coroutine gets started in OnDestroy(), we have to maintain the integrity of the list.

        if (!queueInUse) {
            queueInUse = true;
            // Entries already destroyed elsewhere compare equal to null and are skipped.
            foreach (GameObject go in deathRow) {
                if (go != null) {
                    SceneManager.instance.DestroyGameObject(go);
                }
            }
            deathRow.Clear();
            queueInUse = false;
        }
        if (!queue2InUse) {
            queue2InUse = true;
            foreach (GameObject go in deathRow2) {
                if (go != null) {
                    SceneManager.instance.DestroyGameObject(go);
                }
            }
            deathRow2.Clear();
            queue2InUse = false;
        }
    }
    public static DeathRow Instance {
		get {
			if (instance == null) {
				// The constructor assigns the static field itself.
				new DeathRow();			
			}
			return instance;
		}
	}
}
