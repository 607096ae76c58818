/*
 * A firework that resets on every enable, with one random color shared by rocket and explosion,
 * and rolls for a launch once per enable when the player comes within range behind it. A launch
 * raises the rocket at rocketSpeed to a random height between minHeight and maxHeight, stops its
 * emission, lets it climb for one more second, then hides the trail and shows the explosion where
 * the rocket ended. OnDisable stops the coroutine, so a firework disabled mid-flight starts again
 * from the reset state.
 */
using UnityEngine;
using System.Collections;

public class FireWork : MonoBehaviour {
    [SerializeField]
    private float minHeight;
    [SerializeField]
    private float maxHeight;
    [SerializeField]
    private Color[] colors;
    [SerializeField]
    private float rocketSpeed;
    [SerializeField]
    private ParticleSystem rocket;
    [SerializeField]
    private ParticleSystem explossion;

    private bool fireworkLaunched;
    private Vector3 initialPosition;

    [SerializeField]
    private float minDistanceToPlayerForLaunching = 30f;
    [SerializeField]
    private float launchingOdds = 0.4f;

    void OnEnable() {
        fireworkLaunched = false;
        rocket.transform.localPosition = Vector3.zero;
        explossion.gameObject.SetActive(false);
        setRocketEnabledIf(false);

        // randomize colors
        Color c = colors[Random.Range(0, colors.Length)];
        rocket.startColor = c;
        explossion.startColor = c;
    }

    void OnDisable() {
        this.StopAllCoroutines();
    }

    void Update() {
        Controller playerController = GameController.Instance.GetPlayerController();
        if (playerController != null) {
            // With 30 units and the player at z 100, this triggers while the firework's z lies in
            // (100, 130].
            if (transform.position.z <= playerController.transform.position.z + minDistanceToPlayerForLaunching) {
                if (transform.position.z > playerController.transform.position.z && !fireworkLaunched) {
                    fireworkLaunched = true;
                    // fireworkLaunched is set before the roll, so each enable gets a single
                    // chance: with odds 0.4, about four in ten fireworks launch.
                    if (Random.value < launchingOdds)
                        StartCoroutine(launchFirework(Random.Range(minHeight, maxHeight)));
                }
            }
        }
    }

    private IEnumerator launchFirework(float height) {
        setRocketEnabledIf(true);

        // The rocket starts at local y 0 from OnEnable; e.g. rocketSpeed 10 and height 20 take
        // about two seconds.
        while (rocket.transform.localPosition.y < height) {
            Vector3 newPosition = rocket.transform.localPosition;
            newPosition.y += rocketSpeed * Time.deltaTime;
            rocket.transform.localPosition = newPosition;
            yield return 0;
        }

        rocket.Stop();

        // leave particles enabled for a while
        float timeTillExplossion = 1f;
        // The rocket keeps rising at the same speed for one more second so its remaining particles
        // trail on before the burst.
        while (timeTillExplossion > 0f) {
            timeTillExplossion -= Time.deltaTime;
            Vector3 newPosition = rocket.transform.localPosition;
            newPosition.y += rocketSpeed * Time.deltaTime;
            rocket.transform.localPosition = newPosition;
            yield return 0;
        }

        setRocketEnabledIf(false);
        // The explosion copies the rocket's final local position, so both must share a parent
        // frame for the burst to appear at the rocket.
        explossion.transform.localPosition = rocket.transform.localPosition;
        explossion.gameObject.SetActive(true);
    }

    private void setRocketEnabledIf(bool condition) {
        ParticleSystem.EmissionModule emissionModule = rocket.emission;
        emissionModule.enabled = condition;
    }
}
