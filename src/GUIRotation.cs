using UnityEngine;

/// <summary>
/// Spins this object around its local Z axis by speed degrees every frame, so the turn rate depends
/// on frame rate.
/// </summary>
public class GUIRotation : MonoBehaviour
{
    public float speed = 1;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        transform.Rotate(0, 0, speed);

    }
}
