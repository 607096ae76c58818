/*
 * Spins a wheel about its local x axis every second frame while rotation is enabled, when no
 * player controller exists or when the player is within 25 units along z and the wheel lies within
 * the outer lanes plus half a lane and 3 units of margin. A phase t climbs by 0.07 times the
 * absolute speed factor and restarts at 0; the x angle is lerped from 0 to 360 degrees, or from
 * 360 to 0 for a negative factor.
 */
using UnityEngine;

public class WheelRotation : MonoBehaviour {
    float t = 0;
    float tSpeed = 0.07f;
    bool rotate = false;
    float speedFactor = 1;
    float updateCount;    

    void Update()
    {
        // updateCount alternates between 0 and 1, so the rotation work runs on every other frame.
        if (updateCount < 1)
        {
            updateCount += 1;
        }
        else
        {
            updateCount = 0;
            if (rotate == true)
            {
                if (GameController.instace.GetPlayerController() == null || (Mathf.Abs(GameController.instace.GetPlayerController().transform.position.z - transform.position.z) < 25 && transform.position.x > GameController.instace.GetLeftLaneX() - GameController.instace.GetSizeLaneX() / 2f - 3 && transform.position.x < GameController.instace.GetRightLaneX() + GameController.instace.GetSizeLaneX() / 2f + 3))
                {
                    // With factor -1.5, t steps by 0.105: 0, 0.105, … 0.945, 1.05, then back to 0;
                    // t can overshoot 1 by one step, and Lerp clamps it to the end angle.
                    if (t < 1)
                    {
                        t += tSpeed * Mathf.Abs(speedFactor);
                    }
                    else
                    {
                        t = 0;
                    }                    
                    if (speedFactor > 0)
                        this.transform.localEulerAngles = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(360, 0, 0), t);
                    else
                        this.transform.localEulerAngles = Vector3.Lerp(new Vector3(360, 0, 0), new Vector3(0, 0, 0), t);
                }
            }
        }
    }
    
    public void EnableRotation(float speed = 1)
    {
        rotate = true;
        // Only the sign and size of the factor are used: the sign picks the sweep direction and
        // the absolute value scales the step.
        speedFactor = speed;
    }

    public void DisableRotation()
    {
        rotate = false;
    }

    public float GetSpeed()
    {
        return speedFactor;
    }
}
