/*
 * Each time it is enabled, sets the object's world yaw to a random angle between minRotation and
 * maxRotation degrees, keeping its current x and z angles.
 */
using UnityEngine;

public class PropRangedRandomRotationY : MonoBehaviour {
    [SerializeField]
    private float maxRotation;
    [SerializeField]
    private float minRotation;

    void OnEnable() {
        Vector3 newRotation = transform.rotation.eulerAngles;
        newRotation.y = Random.Range(minRotation, maxRotation);
        transform.rotation = Quaternion.Euler(newRotation);
    }
}
