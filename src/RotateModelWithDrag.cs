/*
 * Lets the player spin the circular scroll's selected model by dragging. Enable stops running
 * coroutines, turns on the BoxCollider that receives drags, freezes the scroll and its
 * auto-rotation, and records the model's Y angle. Each drag rotates the model by delta.x times
 * rotationAmountOnDrag. Releasing keeps it turning with the last delta, which decays to zero over
 * secondsOfInertMovement. Disable turns dragging off and eases the model back to the recorded
 * angle before re-enabling auto-rotation, or re-enables it at once if no model was attached.
 */
using System.Collections;
using UnityEngine;

public class RotateModelWithDrag : MonoBehaviour
{
    [SerializeField]
    private float timeUntillRecenter;

    [SerializeField]
    private float rotationAmountOnDrag;

    [SerializeField]
    private CircularScroll circularScroll;
    
    [SerializeField]
    private float secondsOfInertMovement;
    
    private GameObject model;
    /// <summary>
    /// Y angle in [0, 360) taken when the model is attached; the recenter coroutine turns back to
    /// it.
    /// </summary>
    private float originalRotation;

    private BoxCollider dragDetector;
    
    /// <summary>
    /// Last horizontal drag delta, used as the starting speed for inertia.
    /// </summary>
    private float lastDeltaDrag;

    private void Awake ()
    {
        dragDetector = GetComponent<BoxCollider>();
    }

    public void Enable ()
    {
        // Stops a recenter or inertia left from a previous session so it cannot keep moving the
        // newly attached model.
        StopAllCoroutines();

        dragDetector.enabled = true;
        circularScroll.Disable();
        circularScroll.SetAutoRotationTo(false);
        AttachModel(circularScroll.SelectedObject);
    }

    public void Disable ()
    {
        dragDetector.enabled = false;

        if (model != null)
            StartCoroutine(recenterModel());
        else
            circularScroll.SetAutoRotationTo(true);

        circularScroll.Enable();
    }

    private void AttachModel (GameObject model)
    {
        this.model = model;
        originalRotation = normalizedAngle(model.transform.localEulerAngles.y);
    }

    private IEnumerator recenterModel ()
    {
        float time = 0.0f;

        // The loop ends once the angle is within 0.01 degrees of the target.
        while (Mathf.Abs(originalRotation - model.transform.localRotation.eulerAngles.y) > 0.01)
        {
            time += Time.deltaTime;

            // Lerp restarts from the current angle each frame with a rising t, so the motion eases
            // in and reaches the target when t hits 1; LerpAngle turns the short way round.
            float newRotation = Mathf.LerpAngle(model.transform.localRotation.eulerAngles.y, originalRotation,
                                            time / timeUntillRecenter);

            // Normalizing keeps the stored angle in the same [0, 360) range as originalRotation,
            // so the loop test compares like with like.
            newRotation = normalizedAngle(newRotation);

            Vector3 newVectorRotation = model.transform.localEulerAngles;
            newVectorRotation.y = newRotation;
            model.transform.localEulerAngles = newVectorRotation;

            yield return 0;
        }

        circularScroll.SetAutoRotationTo(true);
    }

    private void OnDrag (Vector2 delta)
    {
        rotateModel(delta.x);
        lastDeltaDrag = delta.x;
    }

    private void OnDragStart ()
    {
        // A new drag cancels any running inertia or recenter so only the finger moves the model.
        StopAllCoroutines();
    }

    private void OnDragEnd ()
    {
        StartCoroutine(inertMovement());
    }

    private IEnumerator inertMovement ()
    {
        float currentInertMovementTime = 0.0f;

        while (currentInertMovementTime < secondsOfInertMovement)
        {
            currentInertMovementTime += Time.deltaTime;
            // Each frame shrinks the delta by the elapsed fraction. Example:
            // secondsOfInertMovement 0.5 with 0.1 s frames gives t of 0.2, 0.4, 0.6, 0.8 and 1, so
            // a delta of 10 becomes 8, 4.8, 1.92, 0.384 and then 0.
            lastDeltaDrag = Mathf.Lerp(lastDeltaDrag, 0, currentInertMovementTime / secondsOfInertMovement);
            rotateModel(lastDeltaDrag);
            yield return 0;
        }
    }

    float normalizedAngle (float angle)
    {
        // C# % keeps the sign of the dividend, so -30 stays -30 here and the next step turns it
        // into 330.
        angle = angle % 360.0f;
        if (angle < 0.0f)
            angle = 360.0f + angle;

        return angle;
    }

    void rotateModel (float deltaDrag)
    {
        Vector3 localEulerAngles = model.transform.localEulerAngles;
        // Subtracting means a positive (rightward) drag lowers the Y angle.
        localEulerAngles.y -= deltaDrag * rotationAmountOnDrag;
        localEulerAngles.y = normalizedAngle(localEulerAngles.y);
        model.transform.localEulerAngles = localEulerAngles;
    }
}
