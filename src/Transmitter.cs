/*
 * Animates two on-screen transmitter sticks from the Throttle, Yaw, Pitch and Roll input axes each
 * frame. Each axis value (-1..1) is scaled to fStickAnglLim degrees and applied as a rotation of
 * the left or right stick.
 */
using UnityEngine;

public class Transmitter : MonoBehaviour
{
    private GameObject goStick_L;
    private GameObject goStick_R;

    private Transform trSL;
    private Transform trSR;

    public float fStickAnglLim;

    private float fThrottleRaw;

    private float fThrottle;
    private float fYaw;
    private float fPitch;
    private float fRoll;

    private float fTRot;
    private float fYRot;
    private float fPRot;
    private float fRRot;
    
    // Start is called before the first frame update
    void Start()
    {
        goStick_L = GameObject.Find("Stick_L");
        goStick_R = GameObject.Find("Stick_R");
        trSL = goStick_L.transform;
        trSR = goStick_R.transform;
    }

    // Update is called once per frame
    void Update()
    {
        fThrottle = Input.GetAxis("Throttle") * fStickAnglLim;
        fYaw      = Input.GetAxis("Yaw")      * fStickAnglLim;
        fPitch    = Input.GetAxis("Pitch")    * fStickAnglLim;
        fRoll     = Input.GetAxis("Roll")     * -fStickAnglLim;

        // Resetting first makes each frame's rotation absolute, so rotations do not pile up across
        // frames.
        trSL.localEulerAngles = Vector3.zero;
        trSR.localEulerAngles = Vector3.zero;

        // The left stick tilts for yaw and throttle, and the right stick tilts for roll and pitch.
        trSL.RotateAround(trSL.position, trSL.forward, fYaw);
        trSL.RotateAround(trSL.position, trSL.right, -fThrottle);
        trSR.RotateAround(trSR.position, trSR.forward, fRoll);
        trSR.RotateAround(trSR.position, trSR.right, -fPitch);
    }
}
