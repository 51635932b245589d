/*
 * When a Player-tagged collider enters, flips the active state of each listed object, skipping any
 * turn-on or turn-off its flag forbids; with triggerOnce set, later entries do nothing.
 */
using UnityEngine;

public class TriggerZoneEnable : MonoBehaviour {
	public bool allowActivate;
	public bool allowDeactivate;
	public bool triggerOnce;

	public GameObject[] objects;

	private bool triggered;

	void OnTriggerEnter(Collider other) {
		// プレイヤー以外のオブジェクトを無視
		if(other.gameObject.tag != "Player") {
			return;
		}
		if(triggered && triggerOnce) {
			return;
		}

		foreach(var obj in objects) {
			bool active = ! obj.activeSelf;
			if(active && ! allowActivate) {
				continue;
			}
			if(!active && ! allowDeactivate) {
				continue;
			}
			obj.SetActive(active);
		}

		triggered = true;
	}
}
