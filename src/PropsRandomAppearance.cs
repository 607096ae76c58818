/*
 * On each enable, shows one random prop from the list with probability 1 - showNothingProbability,
 * and hides that prop again on disable.
 */
using UnityEngine;

public class PropsRandomAppearance : MonoBehaviour {
    [SerializeField, Range(0f, 1f)]
    private float showNothingProbability;
    [SerializeField]
    private GameObject[] props;

    /// <summary>
    /// -1 means no prop is shown, so OnDisable has nothing to hide.
    /// </summary>
    private int activePropIndex;

    void Awake() {
        this.activePropIndex = -1;
    }

    void Start() {
        for (int i = 0; i < props.Length; i++)
            props[i].SetActive(false);
    }

    void OnEnable() {
        // Random.value lies in [0, 1]; with probability 0.25 about three enables in four show a
        // prop, and a probability of 1 shows none.
        if (props.Length > 0 && Random.value > showNothingProbability)
            showRandomProp();
        else
            this.activePropIndex = -1;
    }

    void OnDisable() {
        if (this.activePropIndex >= 0)
            props[this.activePropIndex].SetActive(false);
    }

    private void showRandomProp() {
        this.activePropIndex = Random.Range(0, props.Length);
        props[this.activePropIndex].SetActive(true);
    }
}
