/*
 * Waits until Credit's global time reaches appearance, then places the text ahead of and left of
 * the camera. It then rises at speed units per second, turning with the camera, and is destroyed
 * at y 80.
 */
using UnityEngine;

public class CreditText : MonoBehaviour {

    public float appearance;
    public float speed = 5f;
    public float distanceForward = 20f;
    public float distanceRight = 20f;
    public float distanceBottom = 20f;
    public Transform mainCamera;

    private bool appeared = false;

    void Update() {
        if (appeared == false) {
            if (Credit.GetInstance().GetGlobalTime() >= appearance) {
                appeared = true;

                //setting
                Vector3 position;

                position = mainCamera.transform.position;
                position += mainCamera.transform.forward * distanceForward;
                position += -mainCamera.transform.right * distanceRight;
                // Uses the text's own up axis, not the camera's.
                position += -transform.up * distanceBottom;

                transform.position = position;
            }

            return;

        }

        if (transform.position.y >= 80f) {
            Destroy(gameObject);
            return;
        }

        Vector3 v = transform.position;
        v.y += speed * Time.deltaTime;
        transform.position = v;

        transform.LookAt(mainCamera);
        Vector3 euler3 = transform.rotation.eulerAngles;
        // LookAt aims the forward axis at the camera; subtracting 180 from the yaw points it away
        // from the camera.
        euler3.y -= 180;
        transform.rotation = Quaternion.Euler(euler3);
    }

}
