/*
 * Simulates an electric motor turning a propeller and pushes the rigidbody with the resulting
 * thrust. FixedUpdate maps throttle to torque and integrates the spin rate fRpS. It then derives
 * the blade angle of attack and lift from the curve, applies thrust at the motor and a reaction
 * torque, and stores a wash velocity in the static vtAirThrustVel. Update only drives visuals and
 * audio from fRpS: it spins the transform, sets motor volume and filters, and swaps the solid prop
 * for a blur mesh at speed.
 */
using UnityEngine;

public class ElectricMotor : MonoBehaviour 
{
	public Rigidbody rbObj;
	Material matPropFX;
	public MeshRenderer mrProp, mrPropFX;
	Mesh mProp;
	Wind wind;
	Vector3 vtThrust, vtOrigPosLcl, vtWind;
	/// <summary>
	/// Static, so all instances share one value, left by whichever ran last in the physics step.
	/// </summary>
	public static Vector3 vtAirThrustVel;
	public AnimationCurve acLift;
	AudioSource asMotor;
	AudioLowPassFilter asLowPass;
	AudioHighPassFilter asHighPass;

	//Physics
	const float fAirDensity=1.225f;
	const float fPI = 3.14159f;
	float fAngleVelProp,fLiftCoeff,fBladeArea,fAirSpd,fAirSpdProp,fAngleAttack;
	public float fIn;
	float fLiftForce, fDragLForce, fDragPForce, fThrustForce, fBladReactForce;
	float fDragPCoeff;

	public float fRpS;
	float fMotTorque,fMotPeakTorque,fInertia,fReactTorque;
	
	//Propspec
	float fPropDia, fPropWidth;
	bool bisWind;
	
	//Adjustable
	public float fLowPass=0.8f;
	public float fHighPass=0.7f;
	public float fPropFreq=0.0004f;
	public float fLiftFac=1;
	public float fDragFac=1;
	public float fBackEMFCoeff = 0.0001f; //alters battery output
	public float fMaxBattVolts = 5;
	public float fPropPitch=15, fPropMass=0.01f, fPropAirCoeff=0.08f;
	public int iSpinDir=1;
	public int iBlades=2;
	public bool bManualInput=true;
	
	void Start()
	{
		//Setup wind
		GameObject goWind = GameObject.FindGameObjectWithTag("Wind");
		if(goWind==null)
		{
			bisWind=false;
			vtWind = Vector3.zero;
		}
		else
		{
			bisWind = true;
			wind= goWind.GetComponent<Wind>();
		}
		
		//Save origpos
		vtOrigPosLcl = transform.localPosition;
		transform.localPosition = vtOrigPosLcl;

		//Get propspecs
		mProp=mrProp.gameObject.GetComponent<MeshFilter> ().mesh;
		matPropFX= mrPropFX.material;
		fPropDia = mProp.bounds.size.y*transform.localScale.y;
		fPropWidth = mProp.bounds.size.x*transform.localScale.x;

		asMotor = GetComponent<AudioSource> ();

		//Physics
		fBladeArea = (fPropDia/2)*fPropWidth;
		
		asHighPass=GetComponent<AudioHighPassFilter>();
		asLowPass=GetComponent<AudioLowPassFilter> ();

		// Inertia is the mass times a fifth of the radius: a prop of 0.2 diameter and mass 0.01
		// gives 0.0002.
		fInertia = fPropMass * ((fPropDia / 2) / 5);
		
		asMotor.volume =0;
		if (GameObject.FindGameObjectWithTag ("Menu") != null) rbObj.drag=5;

	}

	void FixedUpdate()
	{
		//Input
		if(bManualInput)fIn=((Receiver.fInC3)+1)*0.5f;

		//Backemf
		float fBackEmf;
		// Back EMF only acts when throttle is below 0.1 or the prop is almost still; otherwise it
		// is zero and only blade drag opposes the motor.
		if(fIn<0.1f|| Mathf.Abs(fRpS)<0.005f)
		{
			fBackEmf = fBackEMFCoeff* fRpS*0.04f;
		}
		else fBackEmf=0;

		//Reaction torque
		fReactTorque = fBladReactForce*(fPropDia/2)+fBackEmf;
		
		//MotorTorque
		fMotPeakTorque =  fIn * fMaxBattVolts;
		// fReactTorque uses fBladReactForce from the previous step, so drag feeds back one step
		// late; with throttle 1, 5 volts and inertia 0.0002, the first 0.02 step adds 500 to fRpS.
		fMotTorque = fMotPeakTorque - fReactTorque;
		
		//Calc RpS
		fRpS+=(fMotTorque/fInertia)*Time.fixedDeltaTime;
		Gyro();
		
		//PropAirSpeed
		fAirSpd= rbObj.GetPointVelocity(transform.position).magnitude;
		fAngleVelProp=(fPropDia/4)*fRpS;
		fAirSpdProp=fAngleVelProp+fAirSpd;
		
		//Angle of attack
		if(fAirSpdProp>0.01f){
			// Angle of attack is the pitch minus the inflow angle: pitch 15, air speed 10 and
			// blade-plus-air speed 20 give 15 - 26.57 = -11.57 degrees.
			fAngleAttack=fPropPitch-((Mathf.Atan(fAirSpd/fAirSpdProp)*Mathf.Rad2Deg));
		}
		else{
			fAngleAttack=0;
		}
		
		//Forces
		float fSin=Mathf.Sin(Mathf.Deg2Rad*fAngleAttack);
		float fCos=Mathf.Cos(Mathf.Deg2Rad*fAngleAttack);
		
		fLiftCoeff = acLift.Evaluate(fAngleAttack/90)*fLiftFac;
		fLiftForce = fLiftCoeff*fAirDensity*fAirSpdProp*fAirSpdProp*fBladeArea;
		
		fDragPCoeff=Mathf.Abs(fSin)*fDragFac;
		fDragPForce = fDragPCoeff*fAirDensity*fAirSpdProp*fAirSpdProp*fBladeArea;
		fThrustForce = fLiftForce*fCos;
		
		//Apply reaction torque
		fBladReactForce= fDragPForce;
		
		//Apply Force
		vtThrust = transform.forward*fThrustForce;
		rbObj.AddForceAtPosition(vtThrust,transform.position);
		
		//Calc reactionTorque
		Debug.DrawRay(transform.position,vtThrust/100,Color.cyan);
		// Twists the body about the thrust axis by half the motor torque, signed by iSpinDir; at
		// zero thrust the normalized axis is zero and no torque is applied.
		rbObj.AddTorque(vtThrust.normalized*fMotTorque*iSpinDir*0.5f);
		
		//CalcAirVel
		vtAirThrustVel = vtThrust*fPropAirCoeff;
	}

	void PropForces()
	{

	}
	
	void Gyro()
	{

	}
	
	void Update () 
	{
		float fabsRpS=Mathf.Abs(fRpS);
		transform.localPosition = vtOrigPosLcl;
		transform.RotateAround (transform.position, transform.forward, -fRpS*57.2957f*Time.deltaTime*iSpinDir);

		//Sound
		if (fIn < 0.0001f | !Receiver.bSend)
		{
			asMotor.volume = 0f;
		}
		else
		{
			asMotor.volume = (fabsRpS*0.0008f)+0.2f;
		}

		//Sound Filters
		asHighPass.cutoffFrequency = Mathf.Clamp(fabsRpS*fHighPass+100,1,20000);
		asLowPass.cutoffFrequency = Mathf.Clamp(fabsRpS*fLowPass+700,1,20000);
		asMotor.pitch=fabsRpS*fPropFreq+0.3f;

		// FX
		if (mrProp&&mrPropFX)
		{
			// Alpha reaches 1 at 30 fRpS, which hides the solid prop; from 15 upward the blur
			// shows with an alpha of 0 to 0.5, so 24 gives a blur alpha of 0.3.
			float fAlpha = Mathf.Clamp(fabsRpS,0,30)/30;
			if (fAlpha >= 1) mrProp.enabled=false;
			else mrProp.enabled=true;

			if (fAlpha >= 0.5f)
			{
				matPropFX.color=new Color(1,1,1,fAlpha-0.5f);
				mrPropFX.enabled=true;
			}
			else mrPropFX.enabled=false;
		}
	}
}
