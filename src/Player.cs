/*
 * Runs a character that is either a goat on the ground or a drone in the air, with exactly one of
 * the two bodies driven at a time. Each Update casts a ray downward from the drone, lets
 * goatTransformIfNeeded switch form from the Go stick and that ray, and then applies forces
 * through MoveAsGoat or MoveAsDrone. Those read every ControllerStick through the
 * *MoveParamsByController helpers. LateUpdate then snaps the idle body onto the active one. The
 * Ignore* methods set countdown fields that Update and the move methods consume frame by frame.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	/// <summary>
	/// Used as the ground distance that allows landing, the ceiling check on takeoff, the height
	/// gained on takeoff, and part of the drone's minimum height.
	/// </summary>
	public float						goatTranformDIstance	= 0.5f;
	/// <summary>
	/// Vertical gap kept by LateUpdate, with the drone this far above the goat in either form.
	/// </summary>
	public float						bringDistance			= 0.2f;
	public float						bringDampling			= 2;
	public float						balanceTreshold			= 30;
	public float						fluctuateTreshold		= 1200;
	public float						gyroTreshold			= 30;
	public float						hoverTreshold			= 1200;
	public float						runSpeedTreshold		= 10;
	public float						runSmooth				= 0.2f;
	public float						balanceSmooth			= 0.2f;
	public float						fluctuateSmooth			= 1;
	public float						gyroSmooth				= 0.4f;
	public float						hoverSmoothX			= 0.1f;
	public float						hoverSmoothZ			= 0.1f;
	/// <summary>
	/// Goat counts as airborne when bottomHit.distance exceeds this, which selects the "damage"
	/// animation; Awake raises it for goat skin 6.
	/// </summary>
	private float						airDistance				= 0.6f;
	public Transform					myGoat;
	public Transform					myDrone;
	public Transform					myCamera;
	public float						groundHeight;
	static Player						instance;
	/// <summary>
	/// Velocity state that Mathf.SmoothDampAngle reads and writes; it has to persist across frames
	/// for the damping to be continuous.
	/// </summary>
	float								balanceVelocityX;
	float								balanceVelocityZ;
	float								gyroVelocity;
	/// <summary>
	/// Countdowns in seconds, set by the Ignore* methods and reduced by Time.deltaTime while
	/// positive.
	/// </summary>
	float								controllIgnoreDuration;
	float								dampingIgnoreDuration;
	float								droneIgnoreDuration;
	float								ignoreGravityDuration;
	float								originalDragDrone;
	float								originalAngularDragDrone;
	float								originalDragGoat;
	float								originalAngularDragGoat;
	int									goatCurrentAnimatorState;
	/// <summary>
	/// Refreshed every Update; when the ray hits nothing it stays default, with distance 0 and
	/// transform null.
	/// </summary>
	RaycastHit							bottomHit;
	bool								goatForm;

	/* Public functions ******************************************************/
	public static Player getInstance(){
		return instance;
	}

	/* Private functions *****************************************************/
	void Awake(){
		// Drag values are cached here so Update can restore them after IgnoreDamping has
		// overridden them.
		Player.instance = this;
		originalDragDrone			= myDrone.rigidbody.drag;
		originalAngularDragDrone	= myDrone.rigidbody.angularDrag;
		originalDragGoat			= myGoat.rigidbody.drag;
		originalAngularDragGoat		= myGoat.rigidbody.angularDrag;
		goatCurrentAnimatorState	= myGoat.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash;
		if( PlayerPrefsMaster.GetCurrentSkinGoat() == 6 )
			airDistance = 1.3f;
	}

	void Update(){
		if( World.isPausing() )
			return;
		// Reset first so a miss does not leave last frame's hit in place; MoveAsGoat and
		// goatTransformIfNeeded both read it.
		bottomHit = new RaycastHit();
		Physics.Raycast(myDrone.transform.position, - transform.up, out bottomHit);

		// Form switching runs before the control lock below, so the character can still change
		// form while its controls are ignored.
		bool hasGoatFormChanged = goatTransformIfNeeded();
		
		// While locked, no movement forces are applied this frame.
		if( controllIgnoreDuration > 0 ) {
			controllIgnoreDuration -= Time.deltaTime;
			return;
		}
		if( dampingIgnoreDuration > 0 ){
			dampingIgnoreDuration -= Time.deltaTime;
			// Restores the cached drag once, on the frame the countdown crosses zero.
			if( dampingIgnoreDuration <= 0 ){
				myDrone.rigidbody.drag			= originalDragDrone;
				myDrone.rigidbody.angularDrag	= originalAngularDragDrone;
				myGoat.rigidbody.drag			= originalDragGoat;
				myGoat.rigidbody.angularDrag	= originalAngularDragGoat;
			}
		}

		if( goatForm )
			MoveAsGoat ();
		else{
			MoveAsDrone();
			// On the frame the character becomes a drone, it keeps the goat's horizontal speed but
			// keeps its own vertical speed.
			if( hasGoatFormChanged ) {
				Vector3 approxVelocity	= myGoat.rigidbody.velocity;
				approxVelocity.y		= myDrone.rigidbody.velocity.y;
				myDrone.rigidbody.velocity = approxVelocity;
			}
		}
	}

	void LateUpdate(){
		Transform target, follower;
		// The sign of the bringDistance offset: the drone sits above the goat, and the goat hangs
		// below the drone.
		float direction = 1;
		if( goatForm ) {
			// While the drone is ignored, goatTransformIfNeeded parks it at the origin, so it must
			// not be snapped back onto the goat.
			if( droneIgnoreDuration > 0 )
				return;
			target		= myGoat;
			follower	= myDrone;
		}
		else{
			target		= myDrone;
			follower	= myGoat;
			direction	= -1;
		}
		Vector3 targetPosition	= target.transform.position;
		Vector3 targetAngles	= target.transform.localEulerAngles;
		targetPosition.y		+= bringDistance * direction;
		follower.transform.position			= targetPosition;
		follower.transform.localEulerAngles	= targetAngles;
	}

	/// <summary>
	/// Returns true only on a frame when goatForm flips. The first stick of type Go decides the
	/// change: pushing it past 0.5 takes off and holding it at or below 0.5 lands. With no Go stick
	/// present, nothing changes.
	/// </summary>
	bool goatTransformIfNeeded(){
		bool lastForm = goatForm;
		ControllerStick bottomStick = null;
		foreach( ControllerStick iter in ControllerStick.instances ) {
			if( iter.type == ControllerStick.StickType.Go ) {
				bottomStick = iter;
				break;
			}
		}
		if( bottomStick == null )
			return false;
		if( droneIgnoreDuration > 0 ){
			goatForm = true;
			myDrone.position = Vector3.zero;
			droneIgnoreDuration -= Time.deltaTime;
		}
		else if( goatForm ){
			// Takeoff happens only when the upward ray finds nothing within goatTranformDIstance;
			// if something is above, goatForm stays true.
			RaycastHit hit = new RaycastHit();
			if( bottomStick.EntryPercent().y > 0.5f )
				goatForm = Physics.Raycast(myDrone.transform.position, transform.up, out hit, goatTranformDIstance);
		}
		else if( bottomStick.EntryPercent().y <= 0.5f && bottomHit.distance <= goatTranformDIstance + bringDistance ) {
			if( bottomHit.transform == null )
				goatForm = false;
			else if( bottomHit.transform.tag == "Ground" || bottomHit.transform.tag == "Breakables" || bottomHit.transform.tag == "Standables" )
				goatForm = true;
		}

		if( lastForm != goatForm ) {
			SmoothFollow cameraFollower = myCamera.GetComponent<SmoothFollow>();
			Vector3 currentCameraPos	= myCamera.transform.position;
			// Only the active body keeps a solid collider, and the other becomes a trigger.
			myDrone.GetComponent<BoxCollider>().isTrigger	= goatForm;
			myGoat.GetComponent<BoxCollider>().isTrigger	= !goatForm;
			if( goatForm ) {
				ChangeAnimatorState("stand");
				SoundManager.PlaySE( SoundManager.SeIds.Goat1 );
				cameraFollower.ChangeTarget( myGoat, 0.8f, 0.4f );
				// Example: with the ground hit at 0.3, the drone rises by 0.5 - 0.3 = 0.2, and the
				// goat is placed 0.2 below it with no vertical speed.
				if( droneIgnoreDuration <= 0 ){
					Vector3 dronePos	= myDrone.transform.position;
					Vector3 goatPos		= myGoat.transform.position;
					Vector3 goatVel		= myGoat.rigidbody.velocity;
					dronePos.y += goatTranformDIstance - bottomHit.distance;
					goatPos.y = dronePos.y - bringDistance;
					goatVel.y = 0;
					myDrone.transform.position	= dronePos;
					myGoat.transform.position	= goatPos;
					myGoat.rigidbody.velocity	= goatVel;
				}
			}
			else {
				ChangeAnimatorState("default");
				cameraFollower.ChangeTarget( myDrone, 1.5f, 0.1f );
				Vector3 dronePos	= myDrone.transform.position;
				Vector3 droneVel	= myDrone.rigidbody.velocity;
				dronePos.y += goatTranformDIstance;
				droneVel.y = 0;
				myDrone.transform.position = dronePos;
				myDrone.rigidbody.velocity = droneVel;
			}
			// Put back after ChangeTarget so the camera continues from where it was this frame.
			myCamera.transform.position = currentCameraPos;
			return true;
		}
		return false;
	}

	void MoveAsGoat() {
		Vector3 moveDirection	= Vector3.zero;
		Vector3 angles			= myGoat.transform.localEulerAngles;
		float power				= 0;
		foreach( ControllerStick stick in ControllerStick.instances ) {
			GoatMoveParamsByController(stick, ref moveDirection, ref angles);
			// Power is the sum of |x| + |y| over all sticks and only chooses the animation; for
			// example, 0.6 forward plus 0.5 turn gives 1.1, which selects "run".
			power += Mathf.Abs(stick.EntryPercent().x) + Mathf.Abs(stick.EntryPercent().y);
		}
		// Zeroing pitch and roll keeps the goat upright, so only yaw survives.
		angles.x = 0;
		angles.z = 0;
		// A constant downward push of 400 stands in for gravity unless IgnoreGravity is counting
		// down.
		if( ignoreGravityDuration <= 0 )
			moveDirection.y -= 400;
		else {
			moveDirection.y = 0;
			ignoreGravityDuration -= Time.deltaTime;
		}
		myGoat.rigidbody.AddForce(moveDirection * Time.deltaTime * 500);
		myGoat.transform.localEulerAngles = angles;
		if( power >= 1 )
			ChangeAnimatorState("run");
		else if( power > 0 )
			if( bottomHit.distance > airDistance && power <= 0.2f )
				ChangeAnimatorState("damage");
			else
				ChangeAnimatorState("walk");
		else if( bottomHit.distance > airDistance )
			ChangeAnimatorState("damage");
		else if( Mathf.Abs(myGoat.rigidbody.velocity.x) + Mathf.Abs(myGoat.rigidbody.velocity.z) >= 0.2f )
			ChangeAnimatorState("walk");
		else
			ChangeAnimatorState("stand");
	}

	void MoveAsDrone() {
		Vector3 moveDirection	= Vector3.zero;
		Vector3 angles			= myDrone.transform.localEulerAngles;
		float power				= 0;
		foreach( ControllerStick stick in ControllerStick.instances ) {
			DroneMoveParamsByController(stick, ref moveDirection, ref power, ref angles);
		}
		float droneX		= angles.x;
		float droneZ		= angles.z;
		// Euler angles come back in 0..360, so they are wrapped to -180..180 to give tilt a sign.
		if( droneX > 180 )
			droneX -= 360;
		if( droneZ > 180 )
			droneZ -= 360;
		// Thrust along each axis grows with tilt. For example, a roll of 15 against
		// balanceTreshold 30 gives 1200 * 0.5 = 600, and a roll of 45 would give 1800, which is
		// clamped to 1200.
		float hoveringX		= hoverTreshold * (droneZ / balanceTreshold);
		float hoveringZ		= hoverTreshold * (droneX / balanceTreshold);
		if( hoveringX >= hoverTreshold )
			hoveringX = hoverTreshold;
		if( hoveringX <= -hoverTreshold )
			hoveringX = -hoverTreshold;
		if( hoveringZ >= hoverTreshold )
			hoveringZ = hoverTreshold;
		if( hoveringZ <= -hoverTreshold )
			hoveringZ = -hoverTreshold;

		moveDirection		+= myDrone.transform.right * -hoveringX;
		moveDirection		+= myDrone.transform.forward * hoveringZ;
		moveDirection		+= myDrone.transform.up * power;

		// A constant upward 200 in world space offsets the goat's downward 400 style of weight.
		moveDirection.y		+= 200;
		myDrone.rigidbody.AddForce(moveDirection * Time.deltaTime * 500);
		myDrone.transform.localEulerAngles = angles;
		if( World.getInstance() != null && World.getInstance().ground != null ){
			// Keeps the drone at least goatTranformDIstance + 0.2 above the World's ground object,
			// by moving it directly rather than by force.
			float minHeight = World.getInstance().ground.transform.position.y + goatTranformDIstance + 0.2f;
			if( myDrone.transform.position.y < minHeight ) {
				Vector3 pos = myDrone.transform.position;
				pos.y = minHeight;
				myDrone.transform.position = pos;
			}
		}
	}

	public void GoatMoveParamsByController(ControllerStick stick, ref Vector3 moveDirection, ref Vector3 angles) {
		Vector2 entryPercent = stick.EntryPercent();
		switch( stick.type ){
			case ControllerStick.StickType.Move:
				// When the stick is pulled back, the turn direction flips. At full sideways input,
				// yaw changes by gyroTreshold / 5 = 6 degrees per call.
				if( entryPercent.y < 0 )
					angles.y += gyroTreshold * -entryPercent.x / 5;
				else
					angles.y += gyroTreshold * entryPercent.x / 5;
				moveDirection += myGoat.transform.forward * runSpeedTreshold * entryPercent.y;
				break;
			case ControllerStick.StickType.Go:
				angles.y += gyroTreshold * entryPercent.x / 5;
				break;
		}
	}

	public void DroneMoveParamsByController(ControllerStick stick, ref Vector3 velocities, ref float fluctuate, ref Vector3 angles) {
		Vector2 entryPercent = stick.EntryPercent();
		switch( stick.type ){
			case ControllerStick.StickType.Move:
				Vector3 currentAngle	= myDrone.transform.localEulerAngles;
				// Target tilt reaches ±balanceTreshold at full deflection: y pitches, and x rolls
				// in the opposite sign.
				float balanceZ			= balanceTreshold * -entryPercent.x;
				float balanceX			= balanceTreshold * entryPercent.y;
				if( currentAngle.x >= 180 )
					currentAngle.x -= 360;
				if( currentAngle.x <= -180 )
					currentAngle.x += 360;
				if( currentAngle.z >= 180 )
					currentAngle.z -= 360;
				if( currentAngle.z <= -180 )
					currentAngle.z += 360;
				// When the current tilt is on the other side of the target, or the target is
				// level, a quarter of the gap closes at once. Example: x = 20 with a target of -30
				// becomes 20 + (-50) / 4 = 7.5, and damping then starts from there.
				if( currentAngle.x < 0 && balanceX >= 0 )
					currentAngle.x += ((balanceX - currentAngle.x) / 4);
				if( currentAngle.x > 0 && balanceX <= 0 )
					currentAngle.x += ((balanceX - currentAngle.x) / 4);
				if( currentAngle.z < 0 && balanceZ >= 0 )
					currentAngle.z += ((balanceZ - currentAngle.z) / 4);
				if( currentAngle.z > 0 && balanceZ <= 0 )
					currentAngle.z += ((balanceZ - currentAngle.z) / 4);
				angles.x		= Mathf.SmoothDampAngle(currentAngle.x, balanceX, ref balanceVelocityX, balanceSmooth);
				angles.z		= Mathf.SmoothDampAngle(currentAngle.z, balanceZ, ref balanceVelocityZ, balanceSmooth);
				break;
			case ControllerStick.StickType.Go:
				// Yaw aims gyroTreshold degrees ahead of the current heading in the stick's
				// direction, so it turns continuously while the stick is held.
				float goal		= myDrone.transform.localEulerAngles.y + gyroTreshold * entryPercent.x;
				angles.y		= Mathf.SmoothDampAngle(myDrone.transform.localEulerAngles.y, goal, ref gyroVelocity, gyroSmooth);
				// Assigned rather than added, so if several Go sticks exist, the last one iterated
				// sets the vertical thrust.
				fluctuate		= fluctuateTreshold * entryPercent.y;
				if( fluctuate >= fluctuateTreshold )
					fluctuate = fluctuateTreshold;
				if( fluctuate <= -fluctuateTreshold )
					fluctuate = -fluctuateTreshold;
				break;
		}
	}

	public void IgnoreSelfControll(float duration) {
		// During the lock Update returns early, so this pose is not replaced by the move methods.
		ChangeAnimatorState("damage");
		controllIgnoreDuration = duration;
	}

	public void IgnoreDamping(float duration){
		dampingIgnoreDuration = duration;
		// Drag of 1 applies to both bodies until Update sees dampingIgnoreDuration reach zero.
		myDrone.rigidbody.drag			= 1;
		myDrone.rigidbody.angularDrag	= 1;
		myGoat.rigidbody.drag			= 1;
		myGoat.rigidbody.angularDrag	= 1;
	}

	public void IgnoreDrone(float duration){
		// Forces goat form and keeps the drone at the origin for this long.
		droneIgnoreDuration = duration;
	}

	public void IgnoreGravity(float duration){
		// Only MoveAsGoat consumes this, by zeroing the goat's vertical force.
		ignoreGravityDuration = duration;
	}

	void OnCollisionEnter(Collision collision) {
		if( collision.gameObject.tag == "Breakables" && goatForm )
			myGoat.rigidbody.velocity = Vector3.zero;
	}

	void ChangeAnimatorState(int newState) {
		// Skipping an unchanged state stops the per-frame calls from restarting the same
		// animation.
		if( newState != goatCurrentAnimatorState ) {
			goatCurrentAnimatorState = newState;
			myGoat.GetComponent<Animator>().CrossFade(goatCurrentAnimatorState, 0);
		}
	}
	
	void ChangeAnimatorState(string newStateName) {
		ChangeAnimatorState(Animator.StringToHash( newStateName ));
	}
}
