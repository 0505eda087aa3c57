/*
 * Flight controller for a four-motor rigidbody, run once per physics step: it reads the body's
 * position, velocity and attitude, builds position and attitude errors, turns them into throttle,
 * pitch, roll and yaw biases, mixes these into four motor commands, and writes them to the
 * MotorControl components. There are two target sources. Manual mode takes stick values from the
 * static Receiver channels and holds an altitude. Autopilot mode, switched on by AP(true), steers
 * toward vtPosTrgt and turns toward vtPosTrgtYaw, which another component can set each step along
 * with iTrgtType. Errors, rates of change and accumulated sums persist in fields between steps.
 */
using UnityEngine;
using UnityEngine.SceneManagement; 
using UnityEngine.UI;

public class DroneControl : MonoBehaviour
{
    private Rigidbody rbDrone;
    /// <summary>
    /// Motor outputs; ESC_Output writes each motor's fIn every physics step.
    /// </summary>
    public MotorControl mcA;
    public MotorControl mcB;
    public MotorControl mcC;
    public MotorControl mcD;

    private Image imAL;
    private Image imHH;
    private Image imH;

    /// <summary>
    /// Chooses AutoInput over ManualInput each step; set only through AP().
    /// </summary>
    private bool bAP;
    private bool bAltLockOff;
    private bool bUseKeyBrd;
    /// <summary>
    /// When true, AutoInput replaces the target with vtHome and forces iTrgtType to 1.
    /// </summary>
    private bool bHome;
    private bool bHomeH;

    /// <summary>
    /// Picks how AutoInput turns position error into a velocity target: 0 uses the raw error, 1 and
    /// 2 subtract the current local velocity, and any other value logs an error and keeps the
    /// previous target.
    /// </summary>
    public int iTrgtType;

    /// <summary>
    /// Static so each motor object can publish its raw thrust here by name without a reference to
    /// this component.
    /// </summary>
    public static float fThrust_A, fThrust_B, fThrust_C, fThrust_D;
    public float fYawFac;

    /// <summary>
    /// Largest tilt in degrees. Manual sticks scale to it, and attitude errors are clamped to it.
    /// </summary>
    public float fTrgtAngle;
    public float ftAlt;
    public float fctr;
    /// <summary>
    /// Blend weight between the shared throttle bias and each motor's attitude correction in
    /// Control; 0 gives pure throttle and 1 gives pure correction.
    /// </summary>
    public float fCntrlCoef;

    public float fVelMax;
    public float fVelRiseMax;

    private float fIn_A;
    private float fIn_B;
    private float fIn_C;
    private float fIn_D;
    private float fCntrl_A;
    private float fCntrl_B;
    private float fCntrl_C;
    private float fCntrl_D;

    private float fBias_T;
    private float fBias_Y;
    private float fBias_P;
    private float fBias_R;

    private float fIn_T;
    private float fIn_Y;
    private float fIn_P;
    private float fIn_R;

    private float fCntrlFac;
    private float fDamp_T;
    private float fDamp_Y;
    private float fDamp_P;
    private float fDamp_R;
    private float fCrct_T;
    private float fCrct_Y;
    private float fCrct_P;
    private float fCrct_R;

    private float fAlt;
    private float fDistToTrgt;

    private float fRot_X;
    private float fRot_Y;
    private float fRot_Z;
    private float fYawTorque;
    public float fYawErr;

    public float fAltTrgt;
    private float fAltTrgtRaw;

    public Vector3 vtPosTrgt;
    public Vector3 vtPosTrgtYaw;
    public Vector3 vtHome;
    private Vector3 vtPos;
    private Vector3 vtVel;
    private Vector3 vtVelLcl;
    private Vector3 vtRot;
    private Vector3 vtLocRotRaw;
    private Vector3 vtDir3;
    private Vector2 vtDir;
    private Vector3 vtPosTrgtLcl;

    private Vector3 vtPosRoC;
    private Vector3 vtPosSoC;
    private Vector3 vtPosPrev;
    private Vector3 vtPosErr;

    private Vector3 vtRotTrgt;
    private Vector3 vtRotErr;
    private Vector3 vtRotRoC;
    private Vector3 vtRotSoC;
    private Vector3 vtRotPrev;

    private Vector3 vtVelTrgt;
    private Vector3 vtVelErr;
    private Vector3 vtVelRoC;
    private Vector3 vtVelSoC;
    private Vector3 vtVelPrev;
    
    private Vector3 vtYawTorque;
    private Vector3 vtYawTrgtPosRawLcl;
    private Vector2 vtYawTrgtPosLcl;

    /// <summary>
    /// Moves an angle in degrees into (-180, 180] with a single wrap, so only inputs within (-540,
    /// 540] land in range. For example, 350 becomes -10.
    /// </summary>
    private float SignedDegrees(float fAngle)
    {
        if (fAngle > 180)
            fAngle -= 360;
        else if (fAngle <= -180)
                 fAngle += 360;

        return fAngle;
    }

    /// <summary>
    /// Component-wise version of the wrap above, applied in place to each axis.
    /// </summary>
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

    /// <summary>
    /// Clamps x and z symmetrically to ±XZ and y to its own range. AutoInput uses this to limit yaw
    /// error separately from tilt.
    /// </summary>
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
        rbDrone = GetComponent<Rigidbody>();
        // Only set here in the code shown.
        bAltLockOff = true;
    }

    //************************Attitude and Position Control**********************************\\
    void FixedUpdate()
    {
        // Order matters: sensors are read first, then the stick or autopilot targets are built from
        // them, then controls are mixed, and the motors are clamped and written last.
        SensorInputs();
        if (bAP) AutoInput();
        else ManualInput();
        
        Control();

        //Final setting of motor values.
        ESC_Output();
    }

    void SensorInputs()
    {
        // Get total velocity of object.
        vtPos = transform.position;
        // Velocity is also taken in local axes so the autopilot can compare it against a target
        // expressed in the drone's own frame.
        vtVel = rbDrone.velocity;
        vtVelLcl = transform.InverseTransformDirection(vtVel);

        // Unity reports local Euler angles in 0..360; they are wrapped so that a small tilt left
        // reads as a small negative angle, not as a value near 360.
        vtRot = transform.localEulerAngles;
        
        SignedDegrees(ref vtRot);

        vtDir3 = transform.forward;
        vtDir = new Vector2(vtDir3.x, vtDir3.z);

        fAlt = vtPos.y;
    }

    void ManualInput()
    {
        //Update throttle values
        fIn_T = Receiver.fInC3;
        fIn_Y = Receiver.fInC4;
        fIn_P = Receiver.fInC1;
        fIn_R = Receiver.fInC2;

        //Assigning targets.
        fAltTrgtRaw = 3 * (fIn_T + 1);
        fAltTrgt = Mathf.Clamp(fAltTrgtRaw, 0, 100);

        // The heading target integrates the yaw stick by 2 degrees per physics step at full
        // deflection, then is wrapped so it stays one turn wide.
        fYawErr += fIn_Y * 2.0f;
        fYawErr = SignedDegrees(fYawErr);

        //Create Target position vector.
        vtPosTrgt = new Vector3(vtPos.x, fAltTrgt, vtPos.z); 

        //Errors
        vtPosErr = vtPosTrgt - vtPos;
        // Limiting the error to ±1 caps how hard a large altitude change is chased.
        vtPosErr = ClampComponents(vtPosErr, -1, 1);

        //Rate of Change
        vtPosRoC = vtPos - vtPosPrev;

        //Store of Change
        vtPosSoC += vtPosErr * Time.fixedDeltaTime;
        vtPosSoC = ClampComponents(vtPosSoC, -100, 100);
        vtPosPrev = vtPos;

        //AttitudePID
        //tgt_rot=[twist,heading,tilt]
        vtRotTrgt = new Vector3(fIn_P * fTrgtAngle, fYawErr, fIn_R * fTrgtAngle);

        vtRotErr = vtRotTrgt - vtRot;
        SignedDegrees(ref vtRotErr);
        // The error is negated before clamping, so every bias below has the opposite sign of
        // target minus attitude.
        vtRotErr = ClampComponents(-vtRotErr, -fTrgtAngle, fTrgtAngle);

        vtRotRoC = vtRot - vtRotPrev;
        // Wrapping keeps a step across ±180 small. For example, 179 to -179 gives -358, which
        // wraps to 2.
        SignedDegrees(ref vtRotRoC);

        vtRotSoC += vtRotErr * Time.fixedDeltaTime;
        // Caps the accumulated attitude error by vector length so it cannot grow without bound.
        vtRotSoC = Vector3.ClampMagnitude(vtRotSoC, 100.0f);
        vtRotPrev = vtRot;

        fDamp_Y = vtRotRoC.y * 10;
        fCrct_Y = vtRotSoC.y * 0;
        fBias_Y = vtRotErr.y - fDamp_Y + fCrct_Y;

        // Each axis bias is error minus weighted rate plus weighted accumulated error; pitch and
        // roll use the same gains.
        fDamp_P = vtRotRoC.x * 20;
        fCrct_P = vtRotSoC.x * 0.0005f;
        fBias_P = vtRotErr.x - fDamp_P + fCrct_P;

        fDamp_R = vtRotRoC.z * 20;
        fCrct_R = vtRotSoC.z * 0.0005f;
        fBias_R = vtRotErr.z - fDamp_R + fCrct_R;

        fDamp_T = vtPosRoC.y * 15;
        fCrct_T = vtPosSoC.y * 0.001f;
        // Throttle bias is clamped to 0..1 so it stays a valid motor fraction before mixing.
        fBias_T = Mathf.Clamp01(0.5f * vtPosErr.y - fDamp_T + fCrct_T);
    }

    void AutoInput()
    {
        //AP auto target setting
        if (bHomeH)
        {
            fIn_T = 0;
            fIn_Y = 0;
            fIn_P = 0;
            fIn_R = 0;
            vtPosTrgt = vtHome;
            iTrgtType = 1;
        }

        //Copy vtPosTrgt and make it local
        vtPosTrgtLcl = transform.InverseTransformPoint(vtPosTrgt);

        //Errors
        vtPosErr = vtPosTrgtLcl;
        // Vertical error stays in world terms, so a tilted body does not change the altitude
        // error.
        vtPosErr.y = vtPosTrgt.y - vtPos.y;

        //Rate of Change
        vtPosRoC = vtPos - vtPosPrev;

        //Store of Change
        vtPosSoC += vtPosErr * Time.fixedDeltaTime;
        // This accumulator has a wider limit (±400) than manual mode's (±100).
        vtPosSoC = ClampComponents(vtPosSoC, -400, 400);
        vtPosPrev = vtPos;

        // Keeps fAltTrgt equal to the current altitude while the autopilot flies.
        fAltTrgt = vtPos.y;

        switch(iTrgtType)
        {
            case 2:
                vtVelTrgt = vtPosErr - vtVelLcl;
                break;
            case 1:
                vtVelTrgt = vtPosErr - vtVelLcl;
                break;
            case 0:
                vtVelTrgt = vtPosErr;
                break;
            default:
                Debug.LogError("iTrgtType = " + iTrgtType + " Out of Range.");
                break;
        }

        // Total requested speed is capped at fVelMax, and then the vertical part is capped again
        // at fVelRiseMax.
        vtVelTrgt = Vector3.ClampMagnitude(vtVelTrgt, fVelMax);
        vtVelTrgt.y = Mathf.Clamp(vtVelTrgt.y, -fVelRiseMax, fVelRiseMax);

        vtVelErr = vtVelTrgt - vtVelLcl;
        vtVelRoC = vtVelLcl - vtVelPrev;
        // Unlike the position sum, this accumulates once per step without scaling by the time
        // step.
        vtVelSoC += vtVelErr;
        vtVelSoC = Vector3.ClampMagnitude(vtVelSoC, 100);
        vtVelPrev = vtVelLcl;

        // The yaw target point is taken into local XZ and normalised; the signed angle from it to
        // local forward (Vector2.up) becomes the heading error.
        vtYawTrgtPosRawLcl = transform.InverseTransformPoint(vtPosTrgtYaw);
        vtYawTrgtPosLcl = new Vector2(vtYawTrgtPosRawLcl.x, vtYawTrgtPosRawLcl.z);

        vtYawTrgtPosLcl.Normalize();
        vtDir.Normalize();
        fYawErr = Vector2.SignedAngle(vtYawTrgtPosLcl, Vector2.up);
        
        //AttitudePID
        vtRotTrgt = new Vector3(vtVelErr.z / fVelMax * fTrgtAngle, 0,
                                -vtVelErr.x / fVelMax * fTrgtAngle);

        vtRotErr = vtRotTrgt - vtRot;
        // Yaw error comes straight from the heading angle above, not from a rotation target.
        vtRotErr.y = fYawErr;

        SignedDegrees(ref vtRotErr);
        // Tilt errors are limited to ±fTrgtAngle and yaw error to ±15 degrees.
        vtRotErr = ClampComponentsXZ_Y(vtRotErr, fTrgtAngle, -15, 15);

        vtRotRoC = vtRot - vtRotPrev;
        SignedDegrees(ref vtRotRoC);

        // Accumulates once per step without time scaling, unlike ManualInput.
        vtRotSoC += vtRotErr;
        vtRotSoC = Vector3.ClampMagnitude(vtRotSoC, 100);
        vtRotPrev = vtRot;

        //Stabilisation
        fDamp_Y = vtRotRoC.y * 10;
        fCrct_Y = vtRotSoC.y * 0;
        fBias_Y = vtRotErr.y - fDamp_Y + fCrct_Y;

        fDamp_P = vtRotRoC.x * 20;
        fCrct_P = vtRotSoC.x * 0.0005f;
        fBias_P = vtRotErr.x - fDamp_P + fCrct_P;

        fDamp_R = vtRotRoC.z * 20;
        fCrct_R = vtRotSoC.z * 0.0005f;
        fBias_R = vtRotErr.z - fDamp_R + fCrct_R;

        fDamp_T = vtPosRoC.y * 10;
        fCrct_T = vtPosSoC.y * 0.005f;
        // Unlike manual mode, the full altitude error feeds the throttle bias without halving.
        fBias_T = Mathf.Clamp01(vtPosErr.y - fDamp_T + fCrct_T);
    }

    void Control()
    {
        //Output of controls to each motor.
        //Y disabled so the control system only needs to work on 2 dimentioins instead of 3.
    
        fBias_Y = 0;

        //Control calculations based on settings in transmitter.
        fCntrl_A = fBias_Y + fBias_P + fBias_R;
        fCntrl_B = -fBias_Y + fBias_P - fBias_R;
        fCntrl_C = fBias_Y - fBias_P - fBias_R;
        fCntrl_D = -fBias_Y - fBias_P + fBias_R;

        fCntrlFac = fCntrlCoef;

        //I have done this here instead of at top to save keep all ouput in one place.
        fIn_A = fBias_T * (1.0f - fCntrlFac) + (fCntrl_A * fCntrlFac);
        fIn_B = fBias_T * (1.0f - fCntrlFac) + (fCntrl_B * fCntrlFac);
        fIn_C = fBias_T * (1.0f - fCntrlFac) + (fCntrl_C * fCntrlFac);
        fIn_D = fBias_T * (1.0f - fCntrlFac) + (fCntrl_D * fCntrlFac);

        print(fIn_B);
    }

    void ESC_Output()
    {
        //Setting values if transmitter falls out of range
        fIn_A = Mathf.Clamp01(fIn_A);
        fIn_B = Mathf.Clamp01(fIn_B);
        fIn_C = Mathf.Clamp01(fIn_C);
        fIn_D = Mathf.Clamp01(fIn_D);

        //Assigning values.
        mcA.fIn = fIn_A;
        mcB.fIn = fIn_B;
        mcC.fIn = fIn_C;
        mcD.fIn = fIn_D;
    }

    //AP Button activation methods
    public void AP(bool b)
    {
        bAP = b;
    }

    public void UseKeyBrd(bool b)
    {
        bUseKeyBrd = b;
    }
}
