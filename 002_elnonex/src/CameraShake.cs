/*
 * Shakes a camera around a stored rest position: while isShaking is set, Update picks a random
 * nearby point every 1/shakeFrequency seconds and eases toward it, and otherwise it snaps back to
 * rest. ResetCameraSetting captures the camera's current position as that rest point.
 */
using UnityEngine;
public class CameraShake : MonoBehaviour
{
    public GameObject ShakeCam;
    public float shakeFrequency;

    float timeLapsed;
    public float shakeAmount;
    Vector3 targetPosition;
    Vector3 originalPosition;
    public float moveSpeed = 0.125f;
    public bool isShaking;

    void Start()
    {
        ResetCameraSetting();
    }

    public void ResetCameraSetting()
    {
        isShaking = false;
        timeLapsed = 0;
        originalPosition = ShakeCam.transform.position;
        targetPosition = originalPosition;
    }

    void Update()
    {
        if (isShaking == true)
        {
            timeLapsed += Time.deltaTime;
            // With shakeFrequency 10, a new target is chosen every 0.1 seconds.
            if (timeLapsed >= (1 / shakeFrequency))
            {
                targetPosition = GenerateTargetPos();
                timeLapsed = 0.0f;

            }

            // Each frame covers a moveSpeed fraction of the remaining gap, so 0.125 moves an
            // eighth of the way.
            Vector3 ShakePosition = Vector3.Lerp(ShakeCam.transform.position, targetPosition, moveSpeed);
            ShakeCam.transform.position = ShakePosition;
        }
        else if (isShaking == false)
        {
            ShakeCam.transform.position = originalPosition;

        }
    }

    private Vector3 GenerateTargetPos()
    {
        // Offsets start from the rest position rather than the current one, so repeated shakes
        // don't drift.
        Vector3 positionGenerated = originalPosition;
        positionGenerated.x += Random.Range(shakeAmount * -1, shakeAmount);
        positionGenerated.y += Random.Range(shakeAmount * -1, shakeAmount);
        positionGenerated.z += Random.Range(shakeAmount * -1, shakeAmount);

        return positionGenerated;
    }

}
