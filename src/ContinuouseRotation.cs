/*
 * Turns the object each frame by (x, y, z) times speed, in degrees per second.
 */
using UnityEngine;

public class ContinuouseRotation : MonoBehaviour {
    public float x;
    public float y;
    public float z;
    public float speed;

	void Update () {
        transform.eulerAngles += new Vector3(x, y, z) * speed * Time.deltaTime;
	}
}
