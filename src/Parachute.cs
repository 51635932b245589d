/*
 * On player contact, moves the player to the parachute and sets a straight upward velocity of
 * velocityY. It has Player ignore the drone for ignoreDroneDuration seconds, plays a sound and
 * removes itself.
 */
using UnityEngine;

public class Parachute : MonoBehaviour {
    public float velocityY = 100f;
    public float ignoreDroneDuration = 1f;

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            Player.getInstance().IgnoreDrone(ignoreDroneDuration);
            other.transform.position = transform.position;
            other.rigidbody.velocity = new Vector3(0, velocityY, 0);
            SoundManager.PlaySE(SoundManager.SeIds.Accelarate1);
            Destroy(gameObject);
        }
    }
}
