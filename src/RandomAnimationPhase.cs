/*
 * On each enable, jumps the animator straight to startingStateName at a random normalized time, so
 * instances start at different points of the animation.
 */
using UnityEngine;

public class RandomAnimationPhase : MonoBehaviour {
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private string startingStateName;

    void OnEnable() {
        animator.CrossFade(startingStateName, 0f, -1, Random.value);
    }
}
