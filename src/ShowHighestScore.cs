/*
 * Shows the saved high score on enable, only after the pattern system reports loading complete.
 */
using UnityEngine;

public class ShowHighestScore : MonoBehaviour {
	

	private UILabel label;

	private void Awake() {
		label = GetComponent<UILabel>();
	}

	private void OnEnable()
	{
		if (PatternSystem.instance != null && PatternSystem.instance.GetLoadingComplete())
		{
			label.text = GameData.LoadHighScore().ToString();
		}
	}
}
