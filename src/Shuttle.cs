/*
 * Carries a Player-tagged collider that enters the trigger. For durationToGo it holds the player
 * 0.5 above the parent's start and turns it toward moveDistance. It then moves the player and
 * parent together by moveDistance per second for moveDuration. At the end it launches the player
 * with finishVector and returns the parent to its start.
 */
using UnityEngine;

public class Shuttle : MonoBehaviour {
	public Transform	parent;
	public float		durationToGo = 1;
	public Vector3		moveDistance;
	public float		moveDuration = 1;
	public Vector3		finishVector;

	float				countDown;
	float				movedDuration;
	Vector3				originalPosition;
	Collider			target;
	bool				moving;

	void Awake() {
		originalPosition = parent.transform.position;
	}

	void Update () {
		// The player's velocity is zeroed each frame so physics cannot drift it while it waits.
		if( countDown > 0 ) {
			countDown -= Time.deltaTime;
			Vector3 newPosition	= target.transform.position;
			Vector3 newFollower	= originalPosition;
			newPosition			+= moveDistance;
			newFollower.y		+= 0.5f;
			target.transform.LookAt(newPosition);
			target.rigidbody.velocity		= Vector3.zero;
			target.transform.position		= newFollower;
		}
		else if( movedDuration <= moveDuration ) {
			if( target == null )
				return;
			movedDuration += Time.deltaTime;
			Vector3 newPosition	= target.transform.position;
			Vector3 newFollower	= parent.transform.position;
			newPosition			+= moveDistance * Time.deltaTime;
			newFollower			+= moveDistance * Time.deltaTime;
			target.transform.LookAt(newPosition);
			target.rigidbody.velocity		= Vector3.zero;
			target.transform.position		= newPosition;
			parent.transform.position		= newFollower;
			// On the last frame the player is released with finishVector, and clearing moving lets
			// the trigger start a new ride.
			if( movedDuration >= moveDuration ) {
				target.rigidbody.velocity	= finishVector;
				target						= null;
				moving						= false;
				parent.transform.position	= originalPosition;
			}
		}
	}

	void OnTriggerEnter(Collider other) {
		if( moving )
			return;
		target = null;
		if( other.transform.tag == "Player" )
			target = other;
		if( target == null )
			return;
		moving			= true;
		countDown		= durationToGo;
		movedDuration	= 0;
	}
}
