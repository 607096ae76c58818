/*
 * A ball held kinematic at startPosition until the player approaches from behind within
 * distanceToPlayerForThrowing; then it becomes a dynamic body under gravity and gets one impulse
 * from force. Touching a Player-tagged object knocks it with an impulse of 20 up, 20 forward and
 * 20 to a random side. OnEnable resets it, so each enable allows one throw.
 */
using UnityEngine;

public class SoccerBall : MonoBehaviour {
    [SerializeField]
    private float distanceToPlayerForThrowing;
    [SerializeField]
    private Vector3 force;
    [SerializeField]
    private Transform startPosition;

    private Rigidbody ballRigidbody;

    private bool throwed;

    void Start() {
        this.throwed = false;
        this.ballRigidbody = GetComponent<Rigidbody>();
        transform.position = startPosition.position;
    }

    /// <summary>
    /// On first activation OnEnable runs before Start, so the rigidbody is fetched here as well.
    /// </summary>
    void OnEnable() {
        if (this.ballRigidbody == null)
            this.ballRigidbody = GetComponent<Rigidbody>();

        reset();
    }

    void Update() {
        Controller playerController = GameController.Instance.GetPlayerController();
        if (playerController != null) {
            if (transform.position.z <= playerController.transform.position.z + distanceToPlayerForThrowing) {
                if (transform.position.z > playerController.transform.position.z && !throwed)
                    throwBall();
            }
        }
    }

    void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.tag == "Player")
            this.ballRigidbody.AddForce(new Vector3((float)((Random.value > 0.5f ? -1 : 1) * 20), 20.0f, 20.0f), ForceMode.Impulse);
    }

    private void throwBall() {
        this.throwed = true;

        this.ballRigidbody.isKinematic = false;
        this.ballRigidbody.useGravity = true;

        // The sign of force.x is flipped right of x 0: with force (5, 8, 10), a ball at x 2 gets
        // (-5, 8, 10) and one at x -2 gets (5, 8, 10).
        float xDirection = transform.position.x > 0f ? -force.x : force.x;
        this.ballRigidbody.AddForce(new Vector3(xDirection, force.y, force.z), ForceMode.Impulse);
    }

    private void reset() {
        this.ballRigidbody.velocity = Vector3.zero;
        this.ballRigidbody.useGravity = false;
        this.ballRigidbody.isKinematic = true;

        // Reset copies startPosition's local position, while Start copies its world position; the
        // two agree only when both objects share a parent frame.
        transform.localPosition = startPosition.localPosition;
        this.throwed = false;
    }
}
