/*
 * While the player stays inside, adds velocity to the player's velocity every physics step, so
 * speed keeps growing. On entry it turns the player to face the push direction and plays a wind
 * sound.
 */
using UnityEngine;

public class HighSpeedZone : MonoBehaviour {
    public Vector3 velocity;

    void OnTriggerStay(Collider other) {
        if (other.gameObject.tag != "Player")
            return;

        Vector3 v = other.rigidbody.velocity;
        v += velocity;
        other.rigidbody.velocity = v;
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            Vector3 v = other.transform.position;
            other.transform.LookAt(v + velocity);
            SoundManager.PlaySE(SoundManager.SeIds.Wind);
        }
    }
}
