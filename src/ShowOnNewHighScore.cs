/*
 * On enable, shows the target if a new-record flag is pending, then clears it.
 */
using UnityEngine;

public class ShowOnNewHighScore : MonoBehaviour {
	[SerializeField]
	private GameObject target;

	private void OnEnable() {
		target.SetActive(GUIController.Instance.ShowRecordLabel);
		GUIController.Instance.ShowRecordLabel = false;
    }
}
