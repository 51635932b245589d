/*
 * Makes a prop take damage from the player's horizontal speed, and destroys it with a score once
 * the total damage reaches durability. A prop that starts as a trigger rests without gravity. A
 * trigger hit from any collider not on the ignore list makes it solid and falling, and Update
 * turns it back into a gravity-free trigger after three slow seconds. A prop that starts solid
 * never switches back.
 */
using UnityEngine;

public class Breakables : MonoBehaviour {
    public ParticleSystem particleDamage;
    public ParticleSystem particleCollapse;
    public int durability = 1;
    public int score = 1;
    public float minDamage = 1.0f;
    private float damageStack = 0f;
    /// <summary>
    /// Set in Start from the collider. True means the prop started solid, so Update leaves it
    /// alone.
    /// </summary>
    private bool alwaysNonTrigger = true;    //no gravitied object
    /// <summary>
    /// Countdown in seconds. It is reset to 3 on every wake and after every switch back to trigger.
    /// </summary>
    private float becomeTriggerTo = 3f;

    void Start() {
        alwaysNonTrigger = !collider.isTrigger;
    }

    void Update() {
        //become trigger again once a woken (gravitied) prop rests
        if (!rigidbody.useGravity)
            return;

        if (collider.isTrigger)
            return;

        if (alwaysNonTrigger)
            return;

        //decide to become trigger
        Vector3 velocity = rigidbody.velocity;
        // The timer is not reset when the speed rises above 0.5.
        if (velocity.magnitude <= 0.5f) {
            // Only frames at or below 0.5 speed count down. At 60 fps, 180 slow frames switch the
            // prop back.
            becomeTriggerTo -= Time.deltaTime;
            if (becomeTriggerTo <= 0f) {
                collider.isTrigger = true;
                rigidbody.useGravity = false;
                becomeTriggerTo = 3f;
            }
        }
    }

    void OnCollisionEnter(Collision collision) {
        // Returns at the first contact that is ignored or belongs to the player, so a player hit
        // applies damage once per collision, however many contacts it has.
        foreach (ContactPoint contact in collision.contacts) {
            if (contact.otherCollider.gameObject.tag == "NoBreakableCollider")
                return;

            if (contact.otherCollider.gameObject.tag == "Player") {
                Damage(contact.otherCollider);
                if (damageStack >= durability)
                    Collapse();
                return;
            }
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "NoBreakableCollider")
            return;

        if (other.gameObject.tag == "Standable")
            return;

        if (other.gameObject.tag == "Ground")
            return;

        if (other.gameObject.tag == "Coins")
            return;

        if (other.gameObject.tag == "Keys")
            return;

        if (other.gameObject.tag == "Items")
            return;

        // After damage, the player also wakes the prop like any other collider that is not
        // ignored.
        if (other.gameObject.tag == "Player") {
            Damage(other);
            if (damageStack >= durability)
                Collapse();
        }

        collider.isTrigger = false;
        rigidbody.useGravity = true;

        //add velocity costrolled no gravity object
        if (other.rigidbody != null)
            rigidbody.AddForce(other.rigidbody.velocity);

        becomeTriggerTo = 3f;
    }

    private void Damage(Collider other) {
        SoundManager.PlaySE(SoundManager.SeIds.Explode2);

        Vector3 v = other.rigidbody.velocity;
        // Vertical speed is ignored: a velocity of (3, -10, 4) gives 7 damage.
        float damage = System.Math.Abs(v.x) + System.Math.Abs(v.z);
        // Below minDamage nothing is stacked and no particles appear, though the sound above has
        // already played.
        if (damage >= minDamage) {
            //Instantiate
            var damagedObject = (ParticleSystem)Instantiate(particleDamage, other.transform.position, Quaternion.Euler(Vector3.zero));
            damagedObject.Play();
            Destroy(damagedObject.gameObject, 2.0f);
            this.damageStack += damage;
        }
    }

    private void Collapse() {
        // A durability of 1 or less uses the lighter explosion sound.
        SoundManager.PlaySE(durability <= 1 ? SoundManager.SeIds.Explode2 : SoundManager.SeIds.Explode4);

        World.getInstance().addScore(this.score);
        Destroy(gameObject);
    }
}
