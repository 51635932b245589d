/*
 * Pushes the player or objects tagged People along the wall's forward axis on entry. The force
 * scales with Time.deltaTime: at 0.02 s it is 200000.
 */
using UnityEngine;

public class InvisibleWall : MonoBehaviour {
    void OnTriggerEnter(Collider other) {
        if (other.transform.tag == "Player" || other.transform.tag == "People") {
            Vector3 v = Vector3.zero;
            v += transform.forward * 10000000f * Time.deltaTime;
            other.rigidbody.AddForce(v);
        }
    }
}
