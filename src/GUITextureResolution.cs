using UnityEngine;

/// <summary>
/// Refits its widget after GUIResolution has rescaled the UI root for the device.
/// </summary>
public class GUITextureResolution : MonoBehaviour {

	public void Refresh() {
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) {
			widget.MakePixelPerfect();
			widget.MarkAsChanged();
		}
	}
}
