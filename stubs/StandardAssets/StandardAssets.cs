// Stand-in for the engine's sample scripts (Standard Assets are not served by any registry): the
// follow camera and the on-screen joystick, whose position the example or a test sets as the device.
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10.0f;
    public float height = 5.0f;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;

    // Stays behind the target at distance and height, turning and rising toward it with damping.
    public virtual void LateUpdate()
    {
        if (!target) return;
        float angolo = Mathf.LerpAngle(transform.eulerAngles.y, target.eulerAngles.y, rotationDamping * Time.deltaTime);
        float altezza = Mathf.Lerp(transform.position.y, target.position.y + height, heightDamping * Time.deltaTime);
        Vector3 posizione = target.position - Quaternion.Euler(0, angolo, 0) * Vector3.forward * distance;
        transform.position = new Vector3(posizione.x, altezza, posizione.z);
        transform.LookAt(target, Vector3.up);
    }
}

public class Joystick : MonoBehaviour
{
    public Vector2 position;
}
