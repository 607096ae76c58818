/*
 * On each outside call to Enable it has a three-in-four chance to restore its starting scale, show
 * its model and start moving speed world units per frame along its forward axis, unscaled by time.
 * Disable stops it and hides the model.
 */
using UnityEngine;

public class TunnelObj2 : MonoBehaviour {
    public float speed;
    public GameObject model;

    private Vector3 scaleIni;

    private bool isEnabled;

    public void Awake()
    {
        this.scaleIni = this.transform.localScale;
        this.isEnabled = false;
        this.model.SetActive(false);
    }

    public void Update()
    {
        if (this.isEnabled == true)
            this.transform.Translate(speed * this.transform.forward, Space.World);
    }

    // loaded when the object is activated
    public void Enable()
    {
        // The integer Random.Range gives 0 to 3, and 0, 1 or 2 pass.
        if (Random.Range(0, 4) < 3)
        {
            this.transform.localScale = scaleIni;
            this.isEnabled = true;
            this.model.SetActive(true);
        }
    }

    // loaded when the object is deactivated
    public void Disable()
    {
        this.isEnabled = false;
        this.model.SetActive(false);
    }
}
