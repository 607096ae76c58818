/*
 * Each time it is enabled, it deactivates the listed objects when the last measured frame rate is
 * below targetFps, and activates them otherwise or when no FrameRateController exists.
 */
using UnityEngine;

public class DisableWhenUnderTargetFps : MonoBehaviour {
    [SerializeField]
    private GameObject[] gameObjectsThatWillBeDisabled;
    [SerializeField]
    private float targetFps = 35.0f;

    void OnEnable() {
        bool isUnderTargetFps = FrameRateController.Instance != null && FrameRateController.Instance.CurrentFrameRate < targetFps;

        for (int i = 0; i < gameObjectsThatWillBeDisabled.Length; i++)
            gameObjectsThatWillBeDisabled[i].SetActive(!isUnderTargetFps);
    }
}
