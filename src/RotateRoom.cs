/*
 * When a Player-tagged collider enters, the object turns room by 90 degrees about each selected
 * axis at speed degrees per second. During the turn it sinks 0.4, which blocks retriggering, and
 * it rises back once the turn ends.
 */
using UnityEngine;

public class RotateRoom : MonoBehaviour {
	public Transform	room;
	public bool			x, y, z;
	public float		speed;
	private Transform	player;
	private bool		moving;
	private float		movedAngle;
	// Kept here: angles read back from the room come normalised, and x past 90 would turn back.
	private Vector3		angles;

	void Start () {
		angles = room.transform.eulerAngles;
	}

	void Update () {
		if( !moving )
			return;
		float targetAngle = speed * Time.deltaTime;
		movedAngle += targetAngle;
		if( movedAngle > 90 ){
			// Trims the last step so the total is exactly 90. Example: 88 moved plus a step of 3
			// gives 91, so the step becomes 3 - 1 = 2.
			targetAngle -= movedAngle - 90;
			moving		= false;
			movedAngle	= 0;
			Vector3 pos = transform.position;
			pos.y += 0.4f;
			transform.position = pos;
		}
		if( x )
			angles.x += targetAngle;
		if( y )
			angles.y += targetAngle;
		if( z )
			angles.z += targetAngle;
		room.transform.eulerAngles = angles;
	}

	void OnTriggerEnter(Collider other) {
		if( moving )
			return;
		if( other.gameObject.tag == "Player"  ) {
			SoundManager.PlaySE( SoundManager.SeIds.RotateRoom );
			player		= other.transform;
			Vector3 pos = transform.position;
			pos.y -= 0.4f;
			transform.position = pos;
			// The player is turned toward the room once, when the turn starts.
			player.LookAt( room );
			moving		= true;
		}
	}
}
