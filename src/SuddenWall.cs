/*
 * Keeps a wall hidden and non-solid until a Player first enters the trigger, then reveals it with
 * a particle burst and a sound.
 */
using UnityEngine;

public class SuddenWall : MonoBehaviour {

	public ParticleSystem effect;
	public GameObject wall;

	void Awake()
	{
		wall.collider.enabled = false;
		wall.renderer.enabled = false;
	}
	//
	// When player is entering the trigger SuddenWall, show the wall and effect
	//
	void OnTriggerEnter(Collider other)
	{
		// The wall's enabled collider marks it as already triggered, so it appears only once.
		if(wall.collider.enabled)
		{
			return;
		}

		if(other.gameObject.tag != "Player")
		{
			return;
		}

		wall.collider.enabled = true;
		wall.renderer.enabled = true;

		ParticleSystem go = Instantiate(effect, transform.position, Quaternion.Euler(Vector3.zero)) as ParticleSystem;
		go.Play();

		SoundManager.PlaySE(SoundManager.SeIds.Explode3);

		Destroy(go.gameObject, 2.0f);
	}
}
