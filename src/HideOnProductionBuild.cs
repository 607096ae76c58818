/*
 * Deactivates its object at Start unless the game is running as a development build.
 */
using UnityEngine;

public class HideOnProductionBuild : MonoBehaviour {
    void Start() {
        this.gameObject.SetActive(Debug.isDebugBuild);
    }
}
