/*
 * Throws a physics die each time the object is enabled. The body is stopped, returned to a fixed
 * local pose and given an off-centre upward impulse, while Update spins the first child about its
 * x axis for one second of scaled time. Disabling stops the body and parks it at the same pose.
 */
using UnityEngine;

public class ActualDice : MonoBehaviour
{
    float time;
    public float forward = 1;
    public float rot;
    public Vector3 eulerAngles;
    private void OnEnable()
    {
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
        GetComponent<Rigidbody>().Sleep();
        GetComponent<Rigidbody>().WakeUp();
        transform.localPosition = new Vector3(3, 1.5f, -5);
        transform.localEulerAngles = new Vector3(0, 70, 180);
        GetComponent<Rigidbody>().AddForceAtPosition(((Vector3.left * forward) + (Vector3.forward * forward) + (Vector3.up * 3)) * 10, (Vector3.up + Vector3.forward), ForceMode.Impulse);
        time = 0;
        // Int Random.Range excludes its maximum, so rot is 0, 360, 720 or 1080 degrees, and any of
        // these leaves the child facing as it started.
        rot = 360 * Random.Range(0, 4);
        eulerAngles = transform.GetChild(0).localEulerAngles;
    }
    private void OnDisable()
    {
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
        GetComponent<Rigidbody>().Sleep();
        transform.localPosition = new Vector3(3, 1.5f, -5);
        transform.localEulerAngles = new Vector3(0, 70, 180);
    }
    private void Update()
    {
        time += MTimeSystem.scaledDeltaTime;
        // Mathf.Lerp clamps time to 1, so after one scaled second the extra angle stays at rot.
        transform.GetChild(0).localEulerAngles = eulerAngles + Vector3.right * Mathf.Lerp(0,rot, time);
    }
}
