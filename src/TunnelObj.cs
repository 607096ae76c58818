/*
 * A moving tunnel or idle-level object switched by outside calls to Enable and Disable rather than
 * by Unity's enable events. Inside a tunnel, each Enable after the first returns it to its first
 * recorded local position and, on a coin flip, either drives it forward at speed 2 with wheels
 * spinning and meshes shown, or leaves it still with meshes hidden. Outside a tunnel it always
 * moves at a random whole speed from 2 to 7, turning around when it passes ten lane widths either
 * side of x 0. Movement happens only while the game is playing and not paused.
 */
using UnityEngine;

public class TunnelObj : MonoBehaviour {

    public bool insideTunnel;
    /// <summary>
    /// Taken as the object's current heading along x outside a tunnel; each turn flips it.
    /// </summary>
    public bool positiveDir;    

    private bool itemActive;       
    private float speed=1;
    private Vector3 iniPos = Vector3.zero;
    /// <summary>
    /// Both bounds stay 0 until a player controller exists, then are set once; with a lane width of
    /// 2.5 they become -25 and 25.
    /// </summary>
    private float xMin;
    private float xMax;   
    private WheelRotation[] wheels;
    private MeshRenderer[] renders;

    void Update() {
        if (itemActive == true)
            if (GameAttribute.gameAttribute.pause == false)
                if (GameAttribute.gameAttribute.isPlaying == true) {
                    if (insideTunnel == true) {
                        transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);
                    }
                    else {
                        // for control idle level
                        if (GameController.instace != null)
                            if (GameController.instace.GetPlayerController() != null)
                                if (xMin == 0) {
                                    xMin = -(GameController.instace.GetSizeLaneX() * 10);
                                    xMax = (GameController.instace.GetSizeLaneX() * 10);
                                }

                        // A turn adds 180 degrees of yaw and moves nothing that frame; the next
                        // frame carries the object back inside the bounds.
                        if (transform.position.x < xMin && positiveDir == false) {
                            transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + 180, transform.rotation.eulerAngles.z);
                            positiveDir = true;
                        }
                        else
                        if (transform.position.x > xMax && positiveDir == true) {
                            transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + 180, transform.rotation.eulerAngles.z);
                            positiveDir = false;
                        }
                        else {
                            transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);
                        }
                    }
                }
    }

    // loaded when the object is activated
    public void Enable() {
        if (insideTunnel == true) {
            // for the control of the positions and initial states
            if (iniPos == Vector3.zero) {
                iniPos = transform.localPosition;
            }
            else {
                transform.localPosition = iniPos;
            }

            // for the control of the components inside the object
            if (wheels == null) {
                // Children are searched including inactive ones, and the arrays are cached after
                // the first Enable.
                wheels = transform.GetComponentsInChildren<WheelRotation>(true);
            }
            if (renders == null) {
                renders = transform.GetComponentsInChildren<MeshRenderer>(true);
            }

            // for the random control of the object
            if (Random.Range(0, 2) == 0) {
                // active
                itemActive = true;
                              
                speed = 2;
                EnableWheels();
                for(int i = 0; i < renders.Length;i++){
                    renders[i].enabled = true;
                }
            }
            else {
                // The hidden branch neither starts the wheels nor sets itemActive.
                for (int i = 0; i < renders.Length; i++) {             
                    renders[i].enabled = false;
                }
            }
        }
        else {
            itemActive = true;
            // Integer Random.Range excludes 8, so speed is one of 2 to 7.
            speed = Random.Range(2, 8);
        }
    }

    // loaded when the object is deactivated
    public void Disable() {                
        itemActive = false;
        // Disable only stops movement and the wheels; meshes stay as they were and position isn't
        // reset until the next Enable.
        DisableWheels();
    }

    // for wheels
    void EnableWheels() {
        if (wheels != null) {
            if (wheels.Length > 0) {
                for (int i = 0; i < wheels.Length; i++) {
                    WheelRotation wr = wheels[i];
                    // A negative factor makes WheelRotation sweep from 360 to 0 degrees, at 1.5
                    // times the base step.
                    wr.EnableRotation(-1.5f);
                }
            }
        }
    }

    // for wheels
    void DisableWheels() {
        if (wheels != null) {
            if (wheels.Length > 0) {
                for (int i = 0; i < wheels.Length; i++) {
                    WheelRotation wr = wheels[i];
                    wr.DisableRotation();
                }
            }
        }
    }
}
