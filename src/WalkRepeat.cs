/*
 * Moves a character along its forward axis each unpaused frame, returning it to its start pose
 * once the path it has covered reaches maxDistance, and clears angular velocity so physics does
 * not leave it spinning. A Player-tagged contact plays a sound. Unless moveVertical is set, the
 * contact also kicks the body upward, and the first hit enables gravity and stops further
 * movement.
 */
using UnityEngine;

// 動くキャラクターをコントロールするコードです。
public class WalkRepeat : MonoBehaviour {

	public float speed;
	public float maxDistance;
	public bool moveVertical;

	private bool collapsed;
	private Vector3 defaultPosition;
	private Quaternion defaultRotation;
	private float currentDistance = 0f;

	void Awake() {
		this.defaultPosition = this.transform.position;
		this.defaultRotation = this.transform.rotation;
	}

	// Update is called once per frame
	void Update () {
		if(World.isPausing()) {
			return;
		}
		if(this.collapsed) {
			return;
		}

		Vector3 position = this.transform.position;
		Vector3 eulerAngles = this.transform.rotation.eulerAngles;

		// With gravity on and vertical movement off, height is held at the start height and tilt
		// is cleared, so it keeps upright on the ground.
		if(this.rigidbody.useGravity && !this.moveVertical) {
			position.y = this.defaultPosition.y; // grounded
			eulerAngles.x = 0f;
			eulerAngles.z = 0f;
		}

		// 移動処理
		float movedLength = this.speed * Time.deltaTime;
		position += this.transform.forward * movedLength;
		// Abs makes a negative speed, which walks backward, still count toward maxDistance.
		this.currentDistance += Mathf.Abs(movedLength);
		if(this.currentDistance >= this.maxDistance) {
			this.currentDistance = 0f;
			position = this.defaultPosition;
			eulerAngles = this.defaultRotation.eulerAngles;
		}

		this.transform.position = position;
		this.transform.rotation = Quaternion.Euler(eulerAngles);

		// ReduceAngularVelocity
		this.rigidbody.angularVelocity = Vector3.zero;
	}

	void OnCollisionEnter(Collision collision) {
		foreach(ContactPoint point in collision.contacts) {
			if(point.otherCollider.gameObject.tag == "Player") {
				// SE再生
				SoundManager.PlaySE(SoundManager.SeIds.Man);

				if(this.moveVertical) {
					break;
				}

				// Kick!
				Vector3 velocity = this.rigidbody.velocity;
				velocity.y = 10f;
				this.rigidbody.velocity = velocity;

				// 崩れる
				if(!this.collapsed) {
					this.collapsed = true;
					this.rigidbody.useGravity = true;
				}

				break;
			}
		}
	}
}
