/*
 * On a Player entering the trigger, plays a sound, turns it to face along velocity and applies
 * velocity once as a force.
 */
using UnityEngine;

public class SpeedPanel : MonoBehaviour
{
    public Vector3 velocity;

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            SoundManager.PlaySE(SoundManager.SeIds.Accelarate2);
            other.transform.LookAt(other.transform.position + velocity);
            other.rigidbody.AddForce(velocity);
        }
    }
}
