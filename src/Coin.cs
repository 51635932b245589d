/*
 * When the player touches it, gives score and cash to World, plays the coin sound and removes
 * itself.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
    public int score = 1;
    public int value = 1;

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            World world = World.getInstance();
            world.addScore(this.score);
            world.addCash(this.value);
            SoundManager.PlaySE(SoundManager.SeIds.Coin);
            Destroy(gameObject);
        }
    }
}
