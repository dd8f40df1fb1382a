using UnityEngine;

public class DontRotate : MonoBehaviour
{
    public Quaternion originalRot;
    public float maxAngle;
    public float turnSpeed=0.5f;

    // Start is called before the first frame update
    void Start()
    {
        // Rotation is captured in world space once and reapplied every frame, cancelling the
        // parent's rotation.
        originalRot = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        transform.rotation = originalRot;
    }

    void lookAtDir(Vector3 inputDir)
    {
        Quaternion newRot = Quaternion.LookRotation(inputDir, Vector3.up);

        float step = Mathf.Min(turnSpeed * Time.deltaTime, 1);
        transform.rotation = Quaternion.Lerp(transform.rotation, newRot, step);
    }
}
