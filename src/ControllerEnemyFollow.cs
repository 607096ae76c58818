// The chasing car of the race intro: its headlights follow day and night.
using UnityEngine;

public class ControllerEnemyFollow : MonoBehaviour
{
    public GameObject headLights;

    public void TurnHeadLightsOn()
    {
        headLights.SetActive(true);
    }

    public void TurnHeadLightsOff()
    {
        headLights.SetActive(false);
    }
}
