/*
 * Simulates one motor. Each physics step it spins its propeller model, computes thrust from fRPM
 * through AnimationCurves, applies ground-effect and airspeed factors, and pushes the force at its
 * own position onto the rigidbody of the object named "Drone". The raw thrust is published to
 * DroneControl's static fields by object name.
 */
using UnityEngine;

public class MotorContrololddrone : MonoBehaviour
{
    //Object Components
    private Rigidbody rbDrone;
    private GameObject goMotor;
    private GameObject goBlades;

    public AnimationCurve acThrustVsRPM;
    public AnimationCurve acThrustVsAlt;
    public AnimationCurve acThrustVsVel;

    public float fThrustCoeff;
    public float fMaxVel;
    public float fThrust;
    public float fRPM;
    public float fPropDia;

    private float fRPMPercent;
    private float fThrustRaw;
    private float fVel;
    private float fAlt;

    private float fGroundFXStart;
    private float fGroundFXCoeff;
    private float fVelFXCoeff;

    private Vector3 vtThrustDir;
    private Vector3 vtThrustForce;
    private Vector3 vtTorque;
    
    // Start is called before the first frame update
    void Start()
    {
        rbDrone = GameObject.Find("Drone").GetComponent<Rigidbody>();
        goBlades = transform.Find("Prop").gameObject;
        // The spinning model is found by this object's name plus 'P'.
        goMotor = GameObject.Find(gameObject.name + 'P');
        // Ground effect starts at 1.25 prop diameters; with fPropDia 0.2 that is 0.25 units.
        fGroundFXStart = fPropDia * 1.25f;
    }

    void FixedUpdate()
    {
        //Reference to Spin Motor Vector3 > Degress of Rotation > Time.
        goMotor.transform.RotateAround(transform.position, transform.up, fRPM * 200);

        fAlt = transform.position.y;

        if (fAlt <= fGroundFXStart)
        {
            // Below the start height the curve is sampled at the fraction of that height: at 0.125
            // with a start of 0.25, it evaluates at 0.5, and the coefficient is 1 plus that value.
            fGroundFXCoeff = 1 + acThrustVsAlt.Evaluate(fAlt / fGroundFXStart);
        }
        else
            fGroundFXCoeff = 1;

        fVel = rbDrone.GetPointVelocity(transform.position).magnitude;
        fVel = Mathf.Abs(fVel);

        // Airspeed at the motor point is normalised by fMaxVel before the curve is sampled.
        fVelFXCoeff = acThrustVsVel.Evaluate(fVel / fMaxVel);

        fRPMPercent = Mathf.Abs(fRPM);

        fThrustRaw = acThrustVsRPM.Evaluate(fRPMPercent) * fThrustCoeff;
        fThrust = fThrustRaw * fGroundFXCoeff * fVelFXCoeff;

        vtThrustDir = transform.up;

        vtThrustForce = vtThrustDir * fThrust;

        rbDrone.AddForceAtPosition(vtThrustForce, transform.position);

        // Only objects named MA to MD publish thrust; other names are ignored.
        switch(gameObject.name)
        {
            case "MA":
                DroneControl.fThrust_A = fThrustRaw;
                break;
            case "MB":
                DroneControl.fThrust_B = fThrustRaw;
                break;
            case "MC":
                DroneControl.fThrust_C = fThrustRaw;
                break;
            case "MD":
                DroneControl.fThrust_D = fThrustRaw;
                break;
            default:

            break;
        }
    }

    void Update()
    {
        // Draws the reversed thrust at 1/30 scale in the Scene view.
        Debug.DrawRay(transform.position, -vtThrustForce / 30, Color.green);
    }
}
