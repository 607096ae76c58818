using System.Collections;
using UnityEngine;

// The look of the scene: day or night, the snow shown on the menus and the bend of the road.
// Nothing is drawn here: the snow is its object and the amount, the bend a value.
public class SettingMaterial : MonoBehaviour
{
    public static SettingMaterial instance;

    [SerializeField]
    private bool night;

    [SerializeField]
    private GameObject snow;

    [SerializeField]
    private float weatherStartSeconds = 2f;

    [SerializeField]
    private Vector3 startCurve;

    public float snowAmount;
    public Vector3 curve;

    void Awake()
    {
        instance = this;
    }

    public bool IsNight()
    {
        return night;
    }

    /// <summary>
    /// The menus' snow, off until SmoothStartWeather brings it in.
    /// </summary>
    public void SnowNormal()
    {
        StopAllCoroutines();
        snow.SetActive(true);
        snowAmount = 0f;
    }

    public IEnumerator SmoothStartWeather()
    {
        while (snowAmount < 1f)
        {
            snowAmount = Mathf.Min(1f, snowAmount + Time.deltaTime / weatherStartSeconds);
            yield return null;
        }
    }

    public void DisableWeather()
    {
        StopAllCoroutines();
        snow.SetActive(false);
        snowAmount = 0f;
    }

    public void ResetCurve()
    {
        curve = startCurve;
    }
}
