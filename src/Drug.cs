/*
 * On player contact, multiplies four of the player's threshold values by effect (1.1 turns 10 into
 * 11), plays a sound and removes itself. Pickups compound: two give 1.21 times.
 */
using UnityEngine;

public class Drug : MonoBehaviour {
    public float effect = 1.1f;

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            Player player = Player.getInstance();
            player.gyroTreshold = player.gyroTreshold * effect;
            player.fluctuateTreshold = player.fluctuateTreshold * effect;
            player.hoverTreshold = player.hoverTreshold * effect;
            player.runSpeedTreshold = player.runSpeedTreshold * effect;

            SoundManager.PlaySE(SoundManager.SeIds.Goat3);
            Destroy(gameObject);
        }
    }
}
