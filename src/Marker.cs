/*
 * Forms a chain of checkpoints. Touching one activates nextMarker, or calls World.OnMarkerComplete
 * when none is set, then removes itself. Each marker also spins at 80 degrees per second about its
 * x axis.
 */
using UnityEngine;

public class Marker : MonoBehaviour {
    public bool isFirstMatker;
    public Transform nextMarker;

    void Update() {
        transform.Rotate(new Vector3(80 * Time.deltaTime, 0, 0));
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag != "Player")
            return;

        if(nextMarker == null) {
            World.getInstance().OnMarkerComplete();
        } else {
            nextMarker.gameObject.SetActive(true);
        }

        SoundManager.PlaySE(SoundManager.SeIds.Marker);
        Destroy(gameObject);
    }
}
