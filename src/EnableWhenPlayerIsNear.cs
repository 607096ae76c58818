/*
 * Hides the target objects on each enable, then shows them once, in the first physics step where
 * this object is ahead of the player along z by at most distanceToPlayerForThrowing.
 */
using UnityEngine;

public class EnableWhenPlayerIsNear : MonoBehaviour {
    [SerializeField]
    private float distanceToPlayerForThrowing;
    [SerializeField]
    private GameObject[] targetObjects;

    /// <summary>
    /// This field hides the inherited Behaviour.enabled property, so setting it never turns the
    /// component on or off; it only stops the objects from being activated twice.
    /// </summary>
    private bool enabled;

    void OnEnable() {
        this.enabled = false;

        enableObjectsIf(false);
    }

    void FixedUpdate() {
        Controller playerController = GameController.Instance.GetPlayerController();
        if (playerController != null) {
            // With distanceToPlayerForThrowing 20 and the player at z 100, the objects show once
            // this object's z lies in (100, 120].
            if (transform.position.z <= playerController.transform.position.z + distanceToPlayerForThrowing) {
                if (transform.position.z > playerController.transform.position.z && this.enabled == false) {
                    this.enabled = true;
                    enableObjectsIf(true);
                }
            }
        }
    }

    private void enableObjectsIf(bool condition) {
        for (int i = 0; i < targetObjects.Length; i++)
            targetObjects[i].SetActive(condition);
    }
}
