/*
 * Breaks a floor shortly after the player steps on it. Entry stores the player and starts a
 * countdown. When it runs out, the trigger and parentFloor are destroyed and the player gets a
 * small upward push.
 */
using UnityEngine;

public class NinjaFloor : MonoBehaviour {
    public GameObject parentFloor;
    public float durationToGo = 0.1f;
    private float countDown = 0f;
    private GameObject target;

    void Awake() {
        if (durationToGo == 0f)
            durationToGo = 0.0001f;
    }

    void Update() {
        if(countDown > 0f) {
            countDown -= Time.deltaTime;
            if(countDown <= 0f) {
                Destroy(gameObject);
                Destroy(parentFloor);
                target.rigidbody.AddForce(new Vector3(0, 50, 0));
                SoundManager.PlaySE(SoundManager.SeIds.Explode2);
            }
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag != "Player")
            return;

        target = other.gameObject;
        // Entering again restarts the countdown.
        countDown = this.durationToGo;
    }
}
