/*
 * Every lifeTime seconds, puts the ball back at its starting spot with defaultVelocity, so it
 * fires in a loop. A lifeTime of zero or less turns the reset off.
 */
using UnityEngine;

public class CanonBall : MonoBehaviour {
    public Vector3 defaultVelocity;
    public float lifeTime = 3f;
    private Vector3 defaultPosition;
    private float dt;

    void Awake() {
        // Captured in Awake, so the placement in the scene is the reset point.
        defaultPosition = transform.position;
    }

    void Update() {
        if (lifeTime <= 0f)
            return;
        
        dt += Time.deltaTime;
        if (dt >= lifeTime) {
            dt = 0f;
            transform.position = defaultPosition;
            rigidbody.velocity = defaultVelocity;
        }
    }
}
