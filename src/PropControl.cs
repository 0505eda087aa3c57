/*
 * Simulates a propeller and motor on each physics step and draws and plays the result every frame.
 * FixedUpdate turns the throttle into motor torque and subtracts the blade drag reaction left by
 * the previous step. It integrates the spin rate, derives the blade angle of attack from pitch and
 * airspeed, and reads a lift coefficient from acLift. The resulting thrust and reaction torque are
 * applied to rbObj. Update spins the transform, drives motor audio from the spin rate, and swaps
 * the solid mesh for a blur mesh. Start must run first, because it measures the mesh to get
 * diameter, blade area and inertia.
 */
using UnityEngine;

public class PropControl : MonoBehaviour {
  public Rigidbody rbObj;
  Material matPropFX;
  public MeshRenderer mrProp,mrPropFX;
  Mesh mProp;
  Wind wind;
  public float fLowPass = 0.8f;
  public float fHighPass = 0.7f;
  public float fPropFreq = 0.0004f;
  Vector3 vtThrust,vtOrigPosLcl,vtWind;
  public static Vector3 vtAirThrustVel;
  public float fLiftFac = 1.0f;
  public float fDragFac = 1.0f;
  private const float fAirDensity = 1.225f;
  
  public float fBackEMFCoeff = 0.0001f;
  public float fMaxBattVolts = 5.0f;
  private const float fPI = 3.14159f;

  public AnimationCurve acLift;
  float fAngleVelProp;
  float fLiftCoeff;
  float fBladeArea;
  float fAirSpd,fAirSpdProp;
  float fAngleAttack;
  public float fIn;
  float fLiftForce;
  float fDragLForce;
  float fDragPForce;
  float fThrustForce;
  float fBladReactForce;
  float fDragPCoeff;
  public float fRpS;
  float fMotTorque;
  float fMotPeakTorque;
  float fInertia;
  float fReactTorque;
  public float fPropPitch = 15.0f;
  public float fPropMass = 0.01f;
  public float fPropAirCoeff = 0.08f;
  float fPropDia, fPropWidth;
  public int iSpinDir = 1,iBlades = 2;
  bool bisWind;
  AudioSource asMotor;
  AudioLowPassFilter asLowPass;
  AudioHighPassFilter asHighPass;
  public bool bManualInput = true;
	
  void Start() {
    vtOrigPosLcl = transform.localPosition;
    mProp = mrProp.gameObject.GetComponent<MeshFilter>().mesh;
    // Diameter and width come from mesh bounds times local scale, so resizing the object changes
    // the aerodynamics.
    fPropDia = mProp.bounds.size.y * transform.localScale.y;
    fPropWidth = mProp.bounds.size.x * transform.localScale.x;
    matPropFX = mrPropFX.material;
    asMotor = GetComponent<AudioSource>();
    fBladeArea = (fPropDia / 2)*fPropWidth;
    asHighPass = GetComponent<AudioHighPassFilter>();
    asLowPass = GetComponent<AudioLowPassFilter>();
    // Inertia must stay nonzero, because FixedUpdate divides by it; a zero prop mass or a flat
    // mesh would make the spin rate infinite.
    fInertia = fPropMass * (fPropDia / 2 / 5);
    asMotor.volume = 0;
    if (GameObject.FindGameObjectWithTag("Menu") != null) {
      rbObj.drag = 5.0f;
    }
  }
	
  void FixedUpdate() {
    // Maps the channel range -1..1 onto a throttle of 0..1; for example, -1 gives 0 and 0 gives
    // 0.5.
    if (bManualInput) { fIn = (Receiver.fInC3 + 1) * 0.5f; }
    float fBackEMF;
    // Back-EMF braking applies only with the throttle under 0.1 or with the prop almost stopped;
    // otherwise it is zero.
    if ((fIn < 0.1f) | Mathf.Abs(fRpS) < 0.005f) {
      fBackEMF = fBackEMFCoeff * fRpS * 0.04f;
    } else {
      fBackEMF = 0;
    }
    // fBladReactForce is assigned further down, so this step uses the drag from the previous step.
    fReactTorque = fBladReactForce * (fPropDia / 2) + fBackEMF;
    fMotPeakTorque = fIn * fMaxBattVolts;
    fMotTorque = fMotPeakTorque - fReactTorque;
    // Explicit Euler integration, in which torque over inertia times the step time is added to the
    // spin rate.
    fRpS += (fMotTorque / fInertia) * Time.fixedDeltaTime;
    Gyro();
    fAirSpd = rbObj.GetPointVelocity(transform.position).magnitude;
    // Blade speed is taken at a quarter of the diameter and scaled directly by fRpS.
    fAngleVelProp = (fPropDia/4) * fRpS;
    fAirSpdProp = fAngleVelProp + fAirSpd;
    if (fAirSpdProp > 0.01f) {
      // Pitch minus the inflow angle; with the craft at rest, atan(0)=0, so the angle of attack
      // equals fPropPitch (15).
      fAngleAttack = fPropPitch - Mathf.Atan(fAirSpd / fAirSpdProp) * Mathf.Rad2Deg;
    } else { fAngleAttack = 0; }
    float fSin = Mathf.Sin(Mathf.Deg2Rad * fAngleAttack);
    float fCos = Mathf.Cos(Mathf.Deg2Rad * fAngleAttack);
    // The curve input is normalised so that ±90° maps to ±1.
    fLiftCoeff = acLift.Evaluate(fAngleAttack / 90) * fLiftFac;
    fLiftForce = fLiftCoeff * fAirDensity * fAirSpdProp * fAirSpdProp * fBladeArea;
    fDragPCoeff = Mathf.Abs(fSin) * fDragFac;
    fDragPForce = fDragPCoeff * fAirDensity * fAirSpdProp * fAirSpdProp * fBladeArea;
    fThrustForce = fLiftForce * fCos;
    fBladReactForce = fDragPForce;
    vtThrust = transform.forward * fThrustForce;
    rbObj.AddForceAtPosition(vtThrust,transform.position);
    Debug.DrawRay(transform.position, vtThrust/100,Color.cyan);
    // Reaction torque acts along the thrust axis, and iSpinDir sets its sign; zero thrust
    // normalises to a zero vector, which gives no torque.
    rbObj.AddTorque(vtThrust.normalized * fMotTorque * iSpinDir * 0.5f);
    // This static is shared, so with several props the last one to run wins.
    vtAirThrustVel = vtThrust * fPropAirCoeff;
  }

  void PropForces() {}

  void Gyro() {}

  void Update() {
    float fMRpS = Mathf.Abs(fRpS);
    // Resetting the local position each frame keeps the rotation about its own pivot from
    // drifting.
    transform.localPosition = vtOrigPosLcl;
    // 57.2957 converts the radian rate to degrees for RotateAround.
    transform.RotateAround(transform.position,transform.forward, -fRpS * 57.2957f * Time.deltaTime * iSpinDir);
    if ((fIn < 0.0001f) | (!Receiver.bSend)) {
      asMotor.volume = 0;
    } else {
      // Volume rises from a base of 0.2; at a spin rate of 500, for example, it reaches 0.6.
      asMotor.volume = fMRpS * 0.0008f + 0.2f;
    }
    asHighPass.cutoffFrequency = (Mathf.Clamp(fMRpS * fHighPass + 100, 1, 20000));
    asLowPass.cutoffFrequency = (Mathf.Clamp(fMRpS * fLowPass + 700, 1, 20000));
    asMotor.pitch = fMRpS * fPropFreq + 0.3f;
    if ((mrProp) && (mrPropFX)) {
      // The blur factor ramps from 0 to 1 over a spin rate of 0 to 30. The solid mesh hides at 30
      // and above. The blur mesh shows from 15, with alpha fPropFX-0.5, so alpha peaks at 0.5.
      float fPropFX = Mathf.Clamp(fMRpS, 0, 30) / 30;
      if (fPropFX >= 1) { mrProp.enabled = false; } else mrProp.enabled = true;
      if (fPropFX >= 0.5f) {
        matPropFX.color = new Color(1, 1, 1, fPropFX - 0.5f);
        mrPropFX.enabled = true;
      } else {
        mrPropFX.enabled = false;
      }
    }
  }
}
