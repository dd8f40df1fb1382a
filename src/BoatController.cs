/*
 * Steers a floating boat toward its horizontal velocity every frame and bleeds off horizontal
 * speed every physics step. Fast head-on rock hits call the player's takeOneDamage. Pushes add an
 * initial impulse and pause the braking while they run.
 */
using System.Collections;
using UnityEngine;

public class BoatController : BuoyantObject
{
    public float trunSpeed = 0.5f;
    public float breakSpeed = 20f;
    [Range(0.8f,1f)]
    public float stopRatio = 0.95f;

    /// <summary>
    /// Shared between FixedUpdate and the pushObject coroutine, which clears it for the length of
    /// the push.
    /// </summary>
    bool applyBreak = true;
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        // Faces the direction of horizontal travel; at rest it keeps its heading.
        lookAtDir(Vector3.ProjectOnPlane(rb.velocity, Vector3.up));
    }

    private void FixedUpdate()
    {
        doBreak();
    }

    void lookAtDir(Vector3 inputDir)
    {
        if (inputDir == Vector3.zero) return;
        Quaternion newRot = Quaternion.LookRotation(inputDir, Vector3.up);

        // This is the fraction of the remaining turn per frame, capped at a full snap: e.g. 0.5 at
        // 60 fps turns about 0.8% of the gap.
        float step = Mathf.Min(trunSpeed * Time.deltaTime, 1);
        transform.rotation = Quaternion.Lerp(transform.rotation, newRot, step);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Rock"))
        {
            // Only the impact component along the boat's forward axis counts, whatever its sign,
            // so side scrapes contribute little.
            var forwardSpeed = Vector3.Project(collision.relativeVelocity, transform.forward).magnitude;
            Debug.Log("Forward hit:" + forwardSpeed);
            if (forwardSpeed > breakSpeed)
                PlayerController.instance.takeOneDamage();
        }
    }

    void doBreak()
    {
        if (!applyBreak) return;
        Vector3 curVelocity = rb.velocity;
        Vector3 newHorizontalVelocity = Vector3.ProjectOnPlane(curVelocity, Vector3.up);
        // At 50 physics steps per second, 0.95 per step leaves about 8% of horizontal speed after
        // one second; vertical speed is kept unchanged.
        newHorizontalVelocity *= stopRatio;
        newHorizontalVelocity.y = curVelocity.y;
        rb.velocity = newHorizontalVelocity;
    }

    public override IEnumerator pushObject(Vector3 point, float power, float totalTime)
    {
        Vector3 dir = transform.position - point;
        dir = Vector3.ProjectOnPlane(dir, Vector3.up);
        dir.Normalize();
        var elapsedTime = 0.0f;
        var force = dir * power;
        rb.AddForce(force, ForceMode.Impulse);

        while (elapsedTime < totalTime)
        {
            applyBreak = false;
            force = dir * power * Time.deltaTime;
            rb.AddForce(force);
            yield return new WaitForEndOfFrame();
            elapsedTime += Time.deltaTime;
        }

        applyBreak = true;
    }
}
