using UnityEngine;


public class CameraRotation : MonoBehaviour
{
    private Camera cam;

    //initialize the gyroscope to start detecting rotation
    void Start()
    {
        // Both sensors must be enabled before Update reads heading and rotation rate, or they
        // report zero.
        Input.gyro.enabled = true;
        Input.compass.enabled = true;
        cam = Camera.main;
    }

    // Update is called once per frame 
    void Update()
    {
        //Keep the GameObject rotation upright but rotate the GameObject towards the compass direction
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, Input.compass.magneticHeading, 0), Time.deltaTime * 2f);
        //rotate the camera according to gyroscope rotation
        cam.transform.localRotation *= Quaternion.Euler(-Input.gyro.rotationRateUnbiased.x, 0, 0);
        //Stop the camera from looking up or down more than 70 degrees
        cam.transform.localRotation = ClampRotationAroundXAxis(cam.transform.localRotation);
    }

    //This code limits the camera's rotation around the X-axis from making the camera go over the top
    Quaternion ClampRotationAroundXAxis(Quaternion q)
    {
        // Dividing by w rescales the quaternion so w is 1, which makes x equal tan(half the X
        // angle); the result is not unit length again.
        q.x /= q.w;
        q.y /= q.w;
        q.z /= q.w;
        q.w = 1.0f;

        // Recovers the pitch in degrees, e.g. x = tan(35°) ≈ 0.70 gives 70 degrees.
        float angleX = 2.0f * Mathf.Rad2Deg * Mathf.Atan(q.x);

        angleX = Mathf.Clamp(angleX, -70f, 70f);

        // Writes the clamped angle back as tan(half angle), so 70 degrees becomes x ≈ 0.70.
        q.x = Mathf.Tan(0.5f * Mathf.Deg2Rad * angleX);

        return q;
    }
}
