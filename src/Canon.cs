/*
 * Launches whatever enters the trigger along the cannon's up axis at force speed, placing it at
 * the cannon's position facing lookAtDirection. For the player it also suspends self control and
 * damping for neutralDuration. surpress mutes the sound for objects that are not the player.
 */
using UnityEngine;

public class Canon : MonoBehaviour {
    public Vector3 lookAtDirection;
    public float force = 20f;
    public float neutralDuration = 2f;
    public bool surpress = false;

    void OnTriggerEnter(Collider other) {
        //set velocity to fly
        Vector3 velocity = Vector3.zero;
        velocity += transform.up * force;
        // The velocity is replaced rather than added, so the incoming motion is discarded.
        other.rigidbody.velocity = velocity;

        //move to canon
        other.transform.position = transform.position;

        //look at decided posision
        other.transform.LookAt(other.transform.position + lookAtDirection);

        if (other.gameObject.tag == "Player") {
            Player player = Player.getInstance();
            player.IgnoreSelfControll(neutralDuration);
            player.IgnoreDamping(neutralDuration);
            SoundManager.PlaySE(SoundManager.SeIds.Explode1);
        } else {
            if (!surpress) {
                SoundManager.PlaySE(SoundManager.SeIds.Cannon);
            }
        }
    }
}
