/*
 * Drops the object at speed units per second and wraps it back up to from once it reaches to,
 * giving an endless fall. It also rotates by rotate degrees per second.
 */
using UnityEngine;

public class EternalFall : MonoBehaviour {
    public float from;
    public float to;
    public float speed;
    public Vector3 rotate;

	void Update () {
        Vector3 v = transform.position;
        Vector3 euler = transform.rotation.eulerAngles;
        v.y -= speed * Time.deltaTime;

        if(v.y <= to)
            v.y = from;

        euler += rotate * Time.deltaTime;

        transform.position = v;
        transform.rotation = Quaternion.Euler(euler);
	}
}
