using UnityEngine;

/// <summary>
/// Rescales its own panel once on Start, so GUIResolution.instance must already be set by then in
/// Awake.
/// </summary>
public class GUIRefresh : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GUIResolution.instance.RefreshPanel(gameObject);
	}
	
}
