/*
 * Replays a position tween from its start every secondsBetweenTweens seconds while the object is
 * enabled.
 */
using UnityEngine;

public class PeriodicTweener : MonoBehaviour
{
    [SerializeField]
    private TweenPosition tweener;

    [SerializeField]
    private float secondsBetweenTweens;
    private float secondsUntillNewTween;

    private void OnEnable()
    {
        // Starting at zero makes the first replay happen on the first Update after enabling.
        secondsUntillNewTween = 0.0f;
    }

    private void Update()
    {
        secondsUntillNewTween -= Time.deltaTime;
        if (secondsUntillNewTween <= 0.0f)
        {
            tweener.ResetToBeginning();
            tweener.PlayForward();
            secondsUntillNewTween = secondsBetweenTweens;
        }
    }
}
