/*
 * Spins a pivot around the target at a fixed yaw rate of speed degrees per second, with the
 * orbiting camera as a child whose distance ChangeDistance can change.
 */
using UnityEngine;

public class SmoothOrbit : MonoBehaviour {
	
	public Transform	target;
	public float		radius		= 30f;
	public float 		speed		= 2f;
	public float		height		= 0.2f;

	public Transform	orbitCamera;
	public Vector3		cameraOffset;
	float				changingDistance;

	// Use this for initialization
	void Start ()
	{
		// Uniform scale on the pivot multiplies the child camera's local offset, so with radius 30
		// a local z of -1 places the camera 30 units away.
		transform.localScale = new Vector3(radius, radius, radius);

		orbitCamera.transform.LookAt(target);
		Vector3 camRot = orbitCamera.transform.rotation.eulerAngles;
		camRot += cameraOffset;
		orbitCamera.transform.rotation = Quaternion.Euler(camRot);
		changingDistance = orbitCamera.transform.localPosition.z;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!target)
			return;

		Vector3 pos = target.transform.position;
		Vector3 rot = transform.rotation.eulerAngles;

		pos.y += height;
		rot.y += speed * Time.deltaTime;

		transform.position = pos;
		transform.rotation = Quaternion.Euler(rot);

		// For changing distance of focus object from camera
		if(orbitCamera.transform.localPosition.z != changingDistance)
		{
			Vector3 orbitCamLocalPos = orbitCamera.transform.localPosition;
			// Lerp clamps t to 1, so the z reaches changingDistance in a single frame.
			orbitCamLocalPos.z = Mathf.Lerp(orbitCamLocalPos.z, changingDistance, 2.0f);
			orbitCamera.transform.localPosition = orbitCamLocalPos;
		}
	}

	public void ChangeDistance(float newDistance)
	{
		changingDistance = newDistance;
	}
}
