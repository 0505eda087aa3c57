/*
 * Runs a propeller motor model on a rigidbody in three ordered physics steps: Input maps throttle,
 * ElectricMotor integrates the spin rate and twists the body, and PropForces turns spin and
 * airflow into thrust. The two later steps are coupled through fPropReactForce, which PropForces
 * writes and the next step's ElectricMotor reads. PropForces also publishes the static
 * vtAirThrustVel, which AerodynamicController uses as propeller wash. Update handles only visuals
 * and audio.
 */
using UnityEngine;

public class MotorControl : MonoBehaviour 
{
	public Rigidbody rbObj;
	Material matPropFX;
	public MeshRenderer mrProp, mrPropFX;
	Mesh mProp;
	Wind wind;
	Vector3 vtThrust, vtOrigPosLcl, vtWind;
	/// <summary>
	/// Static, so every instance writes this one field; with several motors, the wash seen by other
	/// scripts comes from whichever wrote last.
	/// </summary>
	public static Vector3 vtAirThrustVel;
	public AnimationCurve acLift;
	AudioSource asMotor;
	AudioLowPassFilter asLowPass;
	AudioHighPassFilter asHighPass;
	const float fMaxForce=1000;
	const float fAirDensity=1.225f;
	const float fPI = 3.14159f;
	float fAngleVelProp,fLiftCoeff,fBladeArea,fAirSpd,fAirSpdProp,fAngleAttack;
	public float fIn;
	float fLiftForce, fDragLForce, fDragPForce, fThrustForce, fPropReactForce;
	float fDragPCoeff;


	public float fRpS;
	float fMotPeakTorque,fInertia,fReactTorque;
	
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
	public float fBattPower = 5;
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

		fInertia = fPropMass * ((fPropDia / 2) / 5);
		
		asMotor.volume =0;
		if (GameObject.FindGameObjectWithTag ("Menu") != null) rbObj.drag=5;
	}

	void FixedUpdate()
	{
		
		Input();
		ElectricMotor();
		PropForces();
	}
	
	void Old()
	{
	}

	/// <summary>
	/// Maps receiver channel 3 from -1..1 to a throttle of 0..1, so a centred stick gives 0.5; with
	/// bManualInput off, fIn is left as set from outside.
	/// </summary>
	void Input()
	{
		//Config inputs
		if(bManualInput)fIn=((Receiver.fInC3)+1)*0.5f;
	}

	void ElectricMotor()
	{
		//Parameters
		float fBattV= fIn*fBattPower;
		// Opposing torque grows by 0.01 per unit of fRpS, plus the previous step's prop drag
		// torque; throttle 1 at fBattPower 5 against fRpS 300 with no drag leaves a torque of 2.
		float fBackEMF=fRpS*0.01f+fPropReactForce;
		
		//Forces
		float fTorque = fBattV-fBackEMF;
		
		//Calc phsyics
		fRpS+= (fTorque/fInertia)*Time.fixedDeltaTime;//RpS

		//Apply torque
		rbObj.AddTorque(transform.forward*fTorque*iSpinDir);//Torque
	}
	
	void PropForces()
	{
		//Prop Parameters
		Vector3 vtNrm = transform.forward;
		Vector3 vtAirVel = rbObj.GetPointVelocity(transform.position);
		float fAirSpd = vtAirVel.magnitude;

		float fDot = Vector3.Dot(vtAirVel,vtNrm);
		// Blade speed is taken as a quarter of the diameter times fRpS.
		float fAngleVelProp= fPropDia/4*fRpS;

		float fAirSpdProp=fAngleVelProp+fAirSpd;
		
		float fAngleAttack;
		// The inflow angle uses only the axial air speed: pitch 15, axial speed 10 and blade speed
		// 20 give 15 - 26.57 = -11.57 degrees. With zero spin the angle is taken as 0, which also
		// avoids dividing by zero.
		if (fAngleVelProp != 0) fAngleAttack=fPropPitch-Mathf.Atan(fDot/fAngleVelProp)*Mathf.Rad2Deg;
		else fAngleAttack=0;
		
		//Forces
		float fSin=Mathf.Sin(Mathf.Deg2Rad*fAngleAttack);
		float fCos=Mathf.Cos(Mathf.Deg2Rad*fAngleAttack);
		
		float fLiftCoeff = acLift.Evaluate(fAngleAttack/90)*fLiftFac;
		float fLiftForce = fLiftCoeff*fAirDensity*fAirSpdProp*fAirSpdProp*fBladeArea;
		
		float fDragCoeff=Mathf.Abs(fSin)*fDragFac;
		float fDragPForce = fDragCoeff*fAirDensity*fAirSpdProp*fAirSpdProp*fBladeArea;
		Debug.DrawRay(transform.position, vtThrust,Color.red);
		Debug.DrawRay(transform.position, vtAirVel.normalized,Color.cyan);
		
		//Apply reaction torque
		fPropReactForce= fDragPForce*(fPropDia/2);
		
		//Apply Force
		vtThrust = fLiftForce*vtNrm;
		// Thrust acts along the motor's forward axis with no cosine term and is capped at a
		// magnitude of 1000; fPropReactForce above is drag times radius, kept for the next motor
		// step.
		vtThrust = Vector3.ClampMagnitude(vtThrust,fMaxForce);
		rbObj.AddForceAtPosition(vtThrust,transform.position);
		
		//CalcAirVel
		vtAirThrustVel = vtThrust*fPropAirCoeff;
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
			// Alpha reaches 1 at 30 fRpS and hides the solid prop; the blur appears from 15 upward
			// with an alpha of fAlpha - 0.5.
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
