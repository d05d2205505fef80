/*
 * Rotates this transform from the mouse axes as yaw, pitch or both, depending on axes, and keeps
 * pitch in its own clamped field.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{
    public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
    public RotationAxes axes = RotationAxes.MouseXAndY;
    public float sensitivityX = 15F;
    public float sensitivityY = 15F;

    public float minimumX = -360F;
    public float maximumX = 360F;

    public float minimumY = -60F;
    public float maximumY = 60F;

    /// <summary>
    /// Pitch is stored here rather than read back from localEulerAngles, which reports 0 to 360 and
    /// would defeat the clamp; -10 degrees would read as 350.
    /// </summary>
    float rotationY = 0F;

    void Start()
    {

    }

    void Update()
    {
        if (axes == RotationAxes.MouseXAndY)
        {
            // Yaw is read back from the transform and never clamped, so minimumX and maximumX have
            // no effect.
            float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;

            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

            // Pitch is negated so that moving the mouse up, which gives positive Mouse Y, tilts
            // the view up; a positive X euler angle tilts it down.
            transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
        }
        else if (axes == RotationAxes.MouseX)
        {
            transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

            transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
        }
    }
}
