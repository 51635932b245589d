/*
 * Plays a sound and pushes the player upward with a force of unchGravity on entering the trigger.
 */
using UnityEngine;

public class Marilyn : MonoBehaviour {
    Collider target;
    public float unchGravity = 600f;

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            SoundManager.PlaySE(SoundManager.SeIds.Accelarate1);
            other.rigidbody.AddForce(new Vector3(0, unchGravity, 0));
        }
    }
}
