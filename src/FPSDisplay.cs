/*
 * Draws FrameRateController's current frame rate centered at the top of the screen, green above 30
 * fps and red at 30 or below.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {
    private float deltaTime = 0.0f;

    void Update() {
        // An exponential moving average that moves 10% of the way toward each frame's delta.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI() {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperCenter;
        // Integer division gives 4% of screen height, e.g. 43 pixels at a height of 1080.
        style.fontSize = h * 2 / 50;
        float fps = FrameRateController.Instance.CurrentFrameRate;
        if (fps > 30f)
            style.normal.textColor = Color.green;
        else
            style.normal.textColor = Color.red;

        string text = fps + " fps";
        GUI.Label(rect, text, style);
    }
}
