/*
 * Measures this object's motion each physics step and exposes it in public fields.
 */
using UnityEngine;

public class velocity : MonoBehaviour
{
    public float speed;
    public float speedUp;
    public float speedDown;
    public float speedRight;
    public float speedLeft;

    Vector3 curVel;
    Vector3 prevLoc;
    Vector3 lastPosition = Vector3.zero;


    void FixedUpdate()
    {
        // speed is distance per step. curVel below divides by Time.deltaTime, which is the fixed
        // step inside FixedUpdate.
        speed = (transform.position - lastPosition).magnitude;
        lastPosition = transform.position;

        curVel = (transform.position - prevLoc) / Time.deltaTime;
        // Each direction field keeps its last value while the object moves the other way. Zero
        // velocity counts as down and left.
        if (curVel.y > 0) {
            speedUp = curVel.y;
        } else {
            speedDown = curVel.y;
        }
        if (curVel.x > 0) {
            speedRight = curVel.x;
        } else {
            speedLeft = curVel.x;
        }

        prevLoc = transform.position;
    }
}
