/*
 * On player contact, plays a sound, passes its id to World.addKey and removes itself.
 */
using UnityEngine;

public class Key : MonoBehaviour {
    public int id;

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            SoundManager.PlaySE(SoundManager.SeIds.Yes);
            World.getInstance().addKey(id);
            Destroy(gameObject);
        }
    }
}
