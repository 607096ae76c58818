using UnityEngine;
using AlleTro.Timer;

public class PullObject : MonoBehaviour {
    public event BecameInvisibleEventHandler OnObjectBecameInvisible;

    void OnBecameInvisible() {
        // The object returns to the pool 2 seconds after it leaves the camera view; that timer
        // advances only while the player is running.
        TimerManager.Instance.AddTimer(2f, RaiseBecameInvisibleEvent, this);
    }

    void OnEnable() {
        // Taken from the pool again: a timer left from its last use must not send it back.
        TimerManager.Instance.RemoveAllTimersFrom(this);
    }

    public void RaiseBecameInvisibleEvent() {
        this.OnObjectBecameInvisible(this);
    }

    void FixedUpdate() {
        if (GameController.Instance.GetPlayerController() != null) {
            // The object is also released once the player has passed it by more than 5 units, and
            // this repeats every physics step while it stays behind.
            if (GameController.Instance.GetPlayerController().transform.position.z > this.transform.position.z + 5) {
                OnObjectBecameInvisible(this);
            }
        }
    }

    public delegate void BecameInvisibleEventHandler(PullObject pullObject);
}
