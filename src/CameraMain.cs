/*
 * Eases the camera between a normal and a zoomed view. ForceZoom and ForceZoomOut only flip a
 * flag, and Update moves the field of view (70 to 50) and the x tilt (35 to 50 degrees) toward the
 * target each frame.
 */
using UnityEngine;

public class CameraMain : MonoBehaviour
{
    bool _zoomed;
    Camera _camera;
    [SerializeField] Camera _subCamera;
    void Start()
    {
        _camera = GetComponent<Camera>();
    }
    public void ForceZoom()
    {
        _zoomed = true;
    }
    public void ForceZoomOut()
    {
        _zoomed = false;
    }
    void Update()
    {
        float targetFov = _zoomed ? 50f : 70f;
        float targetAngle = _zoomed ? 50f : 35f;
        // The sub camera takes the step computed from the main camera's field of view, so both
        // cameras match.
        _subCamera.fieldOfView = Mathf.MoveTowards(_camera.fieldOfView, targetFov, Time.deltaTime * 40);
        _camera.fieldOfView = Mathf.MoveTowards(_camera.fieldOfView, targetFov, Time.deltaTime * 40);
        _camera.transform.eulerAngles = new Vector3(Mathf.MoveTowards(_camera.transform.eulerAngles.x, targetAngle, Time.deltaTime * 30), 0, 0);
    }
}
