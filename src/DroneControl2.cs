/*
 * Second flight controller for a four-motor model, with a flight mode chosen every frame from
 * receiver channel 7. Each physics step it reads attitude, builds inputs for the current mode,
 * computes four motor outputs into fECSOut, and copies them to the mcMotor array. Stable mode
 * treats sticks as angle targets and runs a per-axis PID whose gains live in ControlSystemInfo
 * structs. Sport mode mixes stick rates directly into the motors. Auto mode zeroes the stick
 * inputs and computes no new outputs.
 */
using UnityEngine;

public class DroneControl2 : MonoBehaviour
{
    [System.Serializable]
    public struct ControlSystemInfo
	{
        [Space]
        [Header("Stable Mode")]
        public int iVectorIndex;
        public float fPFac;
        public float fIFac;
        public float fDFac;
        public float fGain;
        public float fMaxRotation;
		[Space]
		[Header("Sport Mode")]
		public float fCntrlRate;

        /// <summary>
        /// Maps 0..3 to the P, I, D and overall gain; any other index returns 0.
        /// </summary>
        public float Index(int i)
		{
            switch (i)
			{
                case 0:
                    return fPFac;
                case 1:
                    return fIFac;
                case 2:
                    return fDFac;
                case 3:
                    return fGain;
                default:
                    return 0.0f;
            }
		}
	}

    public enum FlightMode
    {
        Stable,
        Sport,
        Auto
    }

    public FlightMode flightMode;

    public Rigidbody rbModel;

    public MotorControl[] mcMotor;

    [Space]
    [Header("Control System")]
    public ControlSystemInfo csRoll;
    public ControlSystemInfo csPitch;
    public ControlSystemInfo csThrottle;
    public ControlSystemInfo csYaw;

    [Space]
    [Header("Stable Mode")]
    public float fCntrlGainStable = 0.004f;
    public float fMaxErrorAngle = 20;

    [Space]
    [Header("Sport Mode")]
    public float fCntrlGainSport = 0.008f;
    

    private float fIn_R;
    private float fIn_P;
    private float fIn_T;
    private float fIn_Y;

    private float[] fECSOut;

    private float[] fCntrl;

    private Vector3 vtPos;
    private Vector3 vtVel;
    private Vector3 vtVelLcl;
    private Vector3 vtRot;
    private Vector3 vtRotPrev;
    private Vector3 vtLocRotRaw;
    private Vector3 vtDir3;
    private Vector2 vtDir;
    private Vector3 vtRotTrgt;
    private Vector3 vtRotErr;
    private Vector3 vtRotRoC;
    private Vector3 vtRotSoC;
    private Vector3 vtTrgtRot;
    
    private float SignedDegrees(ref float fAngle)
    {
        if (fAngle > 180)
            fAngle -= 360;
        else if (fAngle <= -180)
            fAngle += 360;

        return fAngle;
    }
    
    private void SignedDegrees(ref Vector3 vtAngle)
    {
        if (vtAngle.x > 180)
            vtAngle.x -= 360;
        else if (vtAngle.x <= -180)
            vtAngle.x += 360;

        if (vtAngle.y > 180)
            vtAngle.y -= 360;
        else if (vtAngle.y <= -180)
            vtAngle.y += 360;

        if (vtAngle.z > 180)
            vtAngle.z -= 360;
        else if (vtAngle.z <= -180)
            vtAngle.z += 360;
    }

    private Vector3 ClampComponentsXZ_Y(Vector3 vt,
                                        float XZ, float fMinY, float fMaxY)
    {
        float fX = Mathf.Clamp(vt.x, -XZ, XZ);
        float fY = Mathf.Clamp(vt.y, fMinY, fMaxY);
        float fZ = Mathf.Clamp(vt.z, -XZ, XZ);

        vt = new Vector3(fX, fY, fZ);

        return vt;
    }

    private Vector3 ClampComponents(Vector3 vt, float fMin, float fMax)
    {
        float fX = Mathf.Clamp(vt.x, fMin, fMax);
        float fY = Mathf.Clamp(vt.y, fMin, fMax);
        float fZ = Mathf.Clamp(vt.z, fMin, fMax);

        vt = new Vector3(fX, fY, fZ);

        return vt;
    }
    
    // Start is called before the first frame update
    void Start()
    {
        // Both arrays hold four entries, one per motor slot, indexed the same way in the mixers
        // and in ESCOutput.
        fECSOut = new float[4];
        fCntrl = new float[4];
        vtRotPrev = vtRot;
        // Clearing channel 7 makes Update start in Stable mode.
        Receiver.iInC7 = 0;
    }

    void FixedUpdate()
    {
        SensorInputs();

        //Inputs
        switch (flightMode)
		{
            case FlightMode.Stable:
                StableInputs();
                StableMode();
                break;
            case FlightMode.Sport:
                SportInputs();
                SportMode();
                break;
            case FlightMode.Auto:
                AutoInputs();
                AutoMode();
                break;
            default:
                StableMode();
                break;
        }

        //Final setting of motor values.
        ESCOutput();
    }

    void SensorInputs()
    {
        vtPos = transform.position;
        vtVel = rbModel.velocity;
        vtVelLcl = transform.InverseTransformDirection(vtVel);
        vtRot = transform.localEulerAngles;
        SignedDegrees(ref vtRot);
        vtDir3 = transform.forward;
        vtDir = new Vector2(vtDir3.x, vtDir3.z);
    }

    void StableInputs()
    {
        // Stick deflection -1..1 becomes a target angle of up to fMaxRotation degrees, with the
        // sign inverted.
        fIn_R = -Receiver.fInC1 * csRoll.fMaxRotation;
        fIn_P = -Receiver.fInC2 * csPitch.fMaxRotation;
        // Maps throttle stick -1..1 onto 0..1.
        fIn_T = (Receiver.fInC3 + 1) / 2;
        // Yaw target integrates the stick over time, so holding the stick keeps turning; it is kept
        // within one turn so the yaw error needs a single wrap.
        fIn_Y -= Receiver.fInC4 * csYaw.fMaxRotation * Time.fixedDeltaTime;
        SignedDegrees(ref fIn_Y);
    }

    void SportInputs()
    {
        // Sport inputs are scaled rates, not angles; no attitude feedback is applied.
        fIn_R = Receiver.fInC1 * csRoll.fCntrlRate;
        fIn_P = Receiver.fInC2 * csPitch.fCntrlRate;
        fIn_T = (Receiver.fInC3 + 1) / 2;
        fIn_Y = Receiver.fInC4 * csYaw.fCntrlRate;
    }

    void AutoInputs()
    {
        fIn_R = 0;
        fIn_P = 0;
        fIn_T = 0;
        fIn_Y = 0;
    }

    void RawMode()
    {
    }
    void StableMode()
    {
        MainControl();
    }

    void SportMode()
    {
        float fYaw = fIn_Y;
        float fRoll = fIn_R;
        float fPitch = fIn_P;

        //Control calculations based on settings in transmitter.
        fCntrl[0] = -fRoll + fPitch - fYaw;
        fCntrl[1] = fRoll + fPitch + fYaw;
        fCntrl[2] = fRoll - fPitch - fYaw;
        fCntrl[3] = -fRoll - fPitch + fYaw;

        //I have done this here instead of at top to save keep all ouput in one place.
        for (int i = 0; i < fCntrl.Length; i++)
        {
            // For example, fIn_T 0.5, throttle rate 1, fCntrl 10 and gain 0.008 give 0.5 + 0.08 =
            // 0.58.
            fECSOut[i] = Mathf.Clamp01(fIn_T * csThrottle.fCntrlRate + fCntrl[i] * fCntrlGainSport);
        }
    }

    void AutoMode()
    {
    }

    void MainControl()
    {
        //AttitudePID
        vtRotTrgt = new Vector3(fIn_P, fIn_Y, fIn_R);
        SignedDegrees(ref vtRot);
        vtRotErr = vtRotTrgt - vtRot;
        SignedDegrees(ref vtRotErr);
        // The error is negated and each axis is clamped to ±fMaxErrorAngle before it reaches the
        // PID.
        vtRotErr = ClampComponents(-vtRotErr, -fMaxErrorAngle, fMaxErrorAngle);

        vtRotRoC = vtRot - vtRotPrev;
        vtRotPrev = vtRot;
        // Wrapping after the subtraction keeps a step across ±180 small.
        SignedDegrees(ref vtRotRoC);

        // Integral term: error times the step time, limited to a vector length of 100.
        vtRotSoC += vtRotErr * Time.fixedDeltaTime;
        vtRotSoC = Vector3.ClampMagnitude(vtRotSoC, 100.0f);

        float CntrlR = PID(csRoll);
        float CntrlP = PID(csPitch);
        float CntrlY = PID(csYaw);

        fCntrl[0] = -CntrlR + CntrlP - CntrlY;
        fCntrl[1] = CntrlR + CntrlP + CntrlY;
        fCntrl[2] = CntrlR - CntrlP - CntrlY;
        fCntrl[3] = -CntrlR - CntrlP + CntrlY;

        //Error Correction
        for (int i = 0; i < fCntrl.Length; i++)
        {
            // The correction is multiplied by throttle, so it shrinks as throttle falls. For
            // example, fIn_T 0.5, fCntrl 20 and gain 0.004 give 0.5 + 0.04 = 0.54.
            fECSOut[i] = Mathf.Clamp01(fIn_T + fCntrl[i] * fCntrlGainStable * fIn_T);
        }
    }

    /// <summary>
    /// Weighted sum of error, accumulated error and per-step change on one axis, times the axis
    /// gain. Vector3's indexer throws for an iVectorIndex outside 0..2.
    /// </summary>
    float PID(ControlSystemInfo cs)
	{
        float fP = vtRotErr[cs.iVectorIndex] * cs.Index(0);
        float fI = vtRotSoC[cs.iVectorIndex] * cs.Index(1);
        float fD = vtRotRoC[cs.iVectorIndex] * cs.Index(2);

        float fR = (fP + fI + fD) * cs.Index(3);

        return fR;
    }

    void ESCOutput()
    {
        //Assigning values.
        for (int i = 0; i < mcMotor.Length; i++)
		{
            // Motor i receives output i, so mcMotor must list motors in the order the mixers
            // assume.
            mcMotor[i].fIn = fECSOut[i];
        }
    }

    void Update()
	{
        // Runs every frame, so flightMode is always replaced with Sport or Stable here.
        if (Receiver.iInC7 == 1)
        {
            flightMode = FlightMode.Sport;
        }
        else
		{
            flightMode = FlightMode.Stable;
        }
	}
}
