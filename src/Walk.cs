/*
 * Moves a character forward at a fixed height each unpaused frame and returns it to its start
 * position and rotation once it has covered maxDistance. A collision with a Player-tagged collider
 * plays a sound and launches it upward. The first such hit also collapses it: gravity is enabled,
 * its capsule shrinks, the damage animation plays and score is added, and from then on Update
 * stops moving it.
 */
using UnityEngine;

// 動くキャラクターをコントロールするコードです。
public class Walk : MonoBehaviour {

	public float speed;
	public float maxDistance = 30f;
	public float damageVelocity = 10f;
	public string walkStateName = string.Empty;
	public string damageStateName = "lose1";
	public int score = 2;

	private bool collapsed = false;
	private float movedDistance = 0f;
	private Vector3 defaultPosition;
	private Vector3 defaultAngles;

	/// <summary>
	/// Awake records the start pose before any frame runs, so both the height clamp and the reset
	/// in Update use the placed position.
	/// </summary>
	void Awake() {
		this.defaultPosition = this.transform.position;
		this.defaultAngles = this.transform.rotation.eulerAngles;
	}

	// Use this for initialization
	void Start () {
		// 移動ステート遷移
		if(!this.walkStateName.Equals(string.Empty)) {
			Animator anim = this.GetComponent<Animator>();
			anim.CrossFade(this.walkStateName, 0f);
		}
	}

	// Update is called once per frame
	void Update () {
		if(World.isPausing()) {
			return;
		}
		if(this.collapsed) {
			return;
		}

		// 移動処理
		Vector3 position = this.transform.position;
		Vector3 eulerAngles = this.transform.rotation.eulerAngles;

		position.y = this.defaultPosition.y; // grounded
		position += this.transform.forward * this.speed * Time.deltaTime;
		// Distance is measured from the current position to the clamped new one, so a height
		// change undone by the clamp also counts toward movedDistance.
		movedDistance += Vector3.Distance(this.transform.position, position);
		// For example, speed 3 and maxDistance 30 send it back to the start after about ten
		// seconds of unpaused frames.
		if(movedDistance >= this.maxDistance) {
			this.movedDistance = 0f;
			position = this.defaultPosition;
			eulerAngles = this.defaultAngles;
		}

		this.transform.position = position;
		this.transform.rotation = Quaternion.Euler(eulerAngles);
	}

	void OnCollisionEnter(Collision collision) {
		foreach(ContactPoint point in collision.contacts) {
			if(point.otherCollider.gameObject.tag == "Player") {
				// SE再生
				SoundManager.PlaySE(SoundManager.SeIds.Man);

				// Kick!
				Vector3 velocity = this.rigidbody.velocity;
				velocity.y = this.damageVelocity;
				this.rigidbody.velocity = velocity;

				// 崩れる
				if(!this.collapsed) {
					this.collapsed = true;
					this.rigidbody.useGravity = true;

					// コリジョンのサイズ変更
					CapsuleCollider collider = GetComponent<CapsuleCollider>();
					collider.radius *= 0.9f;

					// ダメージステート遷移
					Animator anim = this.GetComponent<Animator>();
					anim.CrossFade(this.damageStateName, 0.2f);

					// 加点
					World.getInstance().addScore(this.score);
				}

				// Only the first Player contact in a collision is handled, so one collision gives
				// at most one kick.
				break;
			}
		}
	}
}
