/*
 * Picks one entry from a configured list of device resolutions and uses it to fix the height of
 * every NGUI UIRoot, so layouts scale against a known design size. Awake publishes the component
 * as a static instance and runs GetResolution, which looks for an exact width and height match and
 * otherwise falls back to the entry with the nearest aspect ratio. RefreshPanel reapplies the root
 * height, then refreshes each widget's GUITextureResolution under the given object. The chosen
 * index is shared state that GetDevice and FixRoot read, so GetResolution must run before them.
 */
using UnityEngine;
using System.Collections;

public class GUIResolution : MonoBehaviour {

	[System.Serializable]
	public class Device {
		public string name;
		public int width;
		public int height;
		/// <summary>
		/// FixRoot multiplies the entry's height (or its width when matched rotated) by this to get
		/// the UIRoot height.
		/// </summary>
		public float pixelSize = 1.0f;
	}
	
	public Device[] deviceList;
	/// <summary>
	/// Index into deviceList; it stays -1 only when deviceList is empty.
	/// </summary>
	private int device;
	
	public bool useForBothLandscapePortrait;
	
	public static GUIResolution instance;
	
	void Awake() {
		GUIResolution.instance = this;
		GetResolution();
	}
	
	public void GetResolution() {
		// Reset first so a repeated call does not keep an earlier match.
		device = -1;
		float screenAspectRatio = (float)Screen.width / (float)Screen.height;
		for (int i = 0; i < deviceList.Length; i++) {
			Device d = deviceList[i];
			if (useForBothLandscapePortrait == true) {
				if ( (d.width == Screen.width && d.height == Screen.height) || (d.width == Screen.height && d.height == Screen.width)) {
					device = i;
					break;
				}
			}
			else {
				if (d.width == Screen.width && d.height == Screen.height) {
					device = i;
				    break;
				}
			}
			
		}
		// Aspect fallback, e.g. a 2560x1080 screen (2.370) against entries 1920x1080 (1.778) and
		// 2436x1125 (2.165) gives diffs 0.592 and 0.205, so the second entry wins.
		if (device == -1) {
			// HANDLE if the resolution may be custom.
			int bestDevice = -1;
			float aspectBestDiff = 0;
			for (int i = 0; i < deviceList.Length; i++) {
				Device d = deviceList[i];
				
				float aspect = (float)d.width / (float)d.height;
				// The first call seeds the best choice because bestDevice is still -1; i is passed
				// by ref but never changed.
				checkAspect(screenAspectRatio, aspect, ref i, ref aspectBestDiff, ref bestDevice);

				if (useForBothLandscapePortrait == true) {
					aspect = (float)d.height / (float)d.width;
					// The inverted aspect lets a portrait screen match a landscape entry.
					checkAspect(screenAspectRatio, aspect, ref i, ref aspectBestDiff, ref bestDevice);
				}
				
			}
			device = bestDevice;
		}
	}
	
	void checkAspect(float aspect, float deviceAspect, ref int i, ref float bestAspectDiff, ref int bestDevice) {
		float aspectDiff = Mathf.Abs(aspect - deviceAspect);
		if (bestDevice == -1) {
			bestAspectDiff = aspectDiff;
			bestDevice = i;
		}
		else {
			// Strict less-than keeps the earlier entry on a tie.
			if (aspectDiff < bestAspectDiff) {
				bestAspectDiff = aspectDiff;
				bestDevice = i;
			}
		}
	}
	
	public Device GetDevice() {
		return deviceList[device];
	}
	
	/* FOR GUI ANIMATED */
	public void RefreshPanel(GameObject go) {
		FixRoot();

		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		if (widgets != null) {
			foreach (UIWidget w in widgets) {
				GUITextureResolution tex = w.GetComponent<GUITextureResolution>();
				if (tex != null) {
					tex.Refresh();
				}
			}
		}
	}

	/*	FOR MENU  */
	private void FixRoot() {
		int screenWidth = deviceList[device].width;
		int screenHeight = deviceList[device].height;
		int height = (int)(screenHeight * deviceList[device].pixelSize);
		
		if (useForBothLandscapePortrait == true) {
			float screenAspectRatio = (float)Screen.width / (float)Screen.height;
			float deviceAspect = (float)deviceList[device].width / (float)deviceList[device].height;
			float aspectDiff = Mathf.Abs(screenAspectRatio - deviceAspect);

			// If the screen aspect is nearer the entry's turned on its side, the entry matched
			// rotated, so width becomes the height basis; for example 1080x1920 against an entry of
			// 1920x1080 gives height 1920 * pixelSize.
			if (aspectDiff > Mathf.Abs(screenAspectRatio - 1f / deviceAspect)) {
				height = (int)(screenWidth * deviceList[device].pixelSize);
			}
		}
		
		
		Object[] o = Resources.FindObjectsOfTypeAll(typeof(UIRoot));
		UIRoot[] ar = o as UIRoot[];
		if (ar == null || ar.Length == 0) {
			Debug.LogWarning("retinaPro; Could not find the UIRoot. Please add a UIRoot to your scene. The manual height will be set to :" +
				height);
		}
		else {
			foreach (UIRoot r in ar) {
				// Setting manual, minimum and maximum height to one value fixes the virtual height
				// whatever the real screen size.
				r.scalingStyle = UIRoot.Scaling.Constrained;
				r.manualHeight = height;
				r.minimumHeight = height;
				r.maximumHeight = height;
			}
		}
	}
	
	/*  FOR INGAME */
	void RefreshVisible(GameObject go) {
		// Runs the panel refresh both before and after the widget pass, making each widget
		// pixel-perfect in between.
		if (go == null) {
			return;
		}
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null) {
			NGUITools.MarkParentAsChanged(go);
			go.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);
		}
				
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null) {
			widget.MakePixelPerfect();
			widget.MarkAsChanged();
		}

		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		if (widgets != null) {
			foreach (UIWidget w in widgets) {
				w.MakePixelPerfect();
				w.MarkAsChanged();
			}
		}
		
		if (panel != null) {
			panel.Refresh();
			go.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);
			NGUITools.MarkParentAsChanged(go);
		}
	}
	
	
	/// <summary>
	/// Each pass waits for the end of a frame; colliders are resized between two visual refreshes
	/// so they follow the refreshed widget sizes.
	/// </summary>
	IEnumerator refreshColliders(GameObject go) {
		yield return new WaitForEndOfFrame();
		
		RefreshVisible(go);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		FixColliders(go);
		RefreshVisible(go);
		yield return new WaitForEndOfFrame();

		RefreshVisible(go);
		yield return null;
	}
	
	void FixColliders(GameObject go) {
		if (go == null) {
			return;
		}
		
		UIPanel panel = go.GetComponent<UIPanel>();
		
		BoxCollider b = go.GetComponent<BoxCollider>();
		if (b != null) {
			NGUITools.AddWidgetCollider(b.gameObject);
		}
		
		// GetComponentsInChildren includes go itself, so its own collider is also visited here.
		BoxCollider[] boxes = go.GetComponentsInChildren<BoxCollider>();
		if (boxes != null) {
			foreach (BoxCollider box in boxes) {
				NGUITools.AddWidgetCollider(box.gameObject);
			}
		}
			
		if (panel != null) {
			go.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);
			panel.Refresh();
		}

	}

}
