using UnityEngine;

/// <summary>
/// Eases the camera's local position toward a head-bob target set by the player controller.
/// </summary>
public class CameraShake : MonoBehaviour
{
    private Vector3 cameraOriginPos;
    private Vector3 targetCameraBobPos;
    private float movementCounter;
    [HideInInspector]
    public float lerpSpeed;
    // Start is called before the first frame update
    void Start()
    {
        cameraOriginPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, targetCameraBobPos, Time.deltaTime * lerpSpeed);
    }

    public void Headbob (float z, float x_Intensity, float y_Intensity)
    {
        // y uses sin(2z) against cos(z) for x, giving two vertical bobs per horizontal sway, a
        // figure-eight path.
        targetCameraBobPos = new Vector3(Mathf.Cos(z) * x_Intensity, Mathf.Sin(z * 2) * y_Intensity, 0);
    }
}
