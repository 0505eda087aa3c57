/*
 * Applies lift and drag to a rigidbody each physics step from the air velocity at one lift point.
 * Points builds that velocity from the body's own point velocity, a propeller wash read from
 * MotorControl.vtAirThrustVel and a wind sample. CalcAeroForce then runs once for each enabled
 * local axis, treating that axis as a flat surface whose area comes from the scaled mesh bounds.
 * Start must run first, since it sets the centre of mass, finds the propeller and wind objects and
 * computes the face areas. Wind is sampled in Update while the forces use it in FixedUpdate.
 */
using UnityEngine;

public class AerodynamicController : MonoBehaviour 
{
	public AerodynamicController[] controlSurface;
	public float fPropWash=0.5f;
	public float fEndLaminarFlow = 800000;
	Rigidbody rbObj;
	GameObject goProp;
	MeshCollider mcPropFX, mcColl;
	Mesh mMesh;
	Wind wind;
	public AnimationCurve acLift, acDrag;
	public Vector3 vtNewCoM, vtNewLiftPoint;
	Vector3 vtPropAirVel, vtPropPos,vtAirVel, vtAirVelDir, vtCoM, vtLiftPoint,  vtBounds, vtWingArea,vtWind;
	Vector3 vtNrmX, vtNrmY, vtNrmZ;
	public float fLiftFacX, fLiftFacY, fLiftFacZ,fDragFacX, fDragFacY, fDragFacZ;

	//Const
	const float fFluidDensity = 1.225f;// air density
	const float fAirViscosity = 0.0000148f;
	const float fConstFac = 0.5f *fFluidDensity;
	const float fMaxForce=1000;

	float fDragAreaOffset, fAirVelSqrdMag, fAirVelMag;
	float fPropDist,fPropDistPerp,fPropDistPrll;
	float fCSRatio;
	public int iMainFace;
	public bool calcX,calcY=true, calcZ, bIsControlSurface,bDrawGizmos;
	bool bPropFX;
	public int iResolution;
	bool bisWind = false;

	void Start()
	{
		//Initialise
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

		rbObj = GetComponent<Rigidbody>();
		mMesh = GetComponent<MeshFilter>().mesh;

		//Change CoM according to new CoM Postion
		rbObj.centerOfMass = vtNewCoM;
		goProp = GameObject.Find("Prop");
		CalcBounds();
	}
	
	void CalcBounds()//Calculate bounds
	{
		mcColl = GetComponent<MeshCollider>();
		// Face areas come from the scaled bounding box: a 2 x 0.1 x 0.5 box gives an x area of
		// 0.05, a y area of 1.0 and a z area of 0.2.
		vtBounds=Vector3.Scale(mMesh.bounds.size,transform.localScale);
		vtCoM = rbObj.centerOfMass;
		vtWingArea.x = vtBounds.y*vtBounds.z;
		vtWingArea.y = vtBounds.z*vtBounds.x;
		vtWingArea.z= vtBounds.x*vtBounds.y;
		
		// When the z axis gets no force of its own, its area is still charged as drag through the
		// second term of fDragCalc, using the complementary angle.
		if(!calcZ)
		{
			fDragAreaOffset=vtWingArea.z;
		}
		else
		{
			fDragAreaOffset=0f;
		}
	}

	void FixedUpdate()
	{
		Points();
		if(calcX)
		{ 
			CalcAeroForce(vtNrmX,vtWingArea.x,fDragFacX,fLiftFacX);
		}
		if(calcY)
		{ 
			CalcAeroForce(vtNrmY,vtWingArea.y,fDragFacY,fLiftFacY);
		}
		
		if(calcZ)
		{ 
			CalcAeroForce(vtNrmZ,vtWingArea.z,fDragFacZ,fLiftFacZ);
		}
	}

	void Update()
	{
		if (bisWind) vtWind = wind.GetWind(vtLiftPoint);
	}
	
	void Points()
	{
		vtLiftPoint = transform.TransformPoint(vtNewLiftPoint);

		if (goProp) vtPropPos = goProp.transform.position;

		fPropDist = Vector3.Distance(vtPropPos,vtLiftPoint);
		// Wash fades linearly with distance from the propeller: at 1 unit it is 0.7 x fPropWash of
		// the thrust air velocity, and from about 3.33 units on it is zero.
		vtPropAirVel = MotorControl.vtAirThrustVel * Mathf.Clamp01((1f - fPropDist * 0.3f)) * fPropWash;

		vtNrmX = transform.right;
		vtNrmY = transform.up;
		vtNrmZ = transform.forward;

		vtAirVel = rbObj.GetPointVelocity (vtLiftPoint)+vtPropAirVel+vtWind;
		vtAirVelDir = vtAirVel.normalized;
		fAirVelMag = vtAirVel.magnitude;
		fAirVelSqrdMag = vtAirVel.sqrMagnitude;
	}

	void CalcAeroForce(Vector3 vtNrm,float fArea, float fDragFac,float fLiftFac)
	{
		//Calc left vector
		Vector3 vtLeft = Vector3.Cross(vtNrm, vtAirVelDir);
		// Lift lies perpendicular to the airflow, in the plane of the surface normal and the
		// airflow; if the two are parallel the cross products vanish and lift is zero.
		Vector3 vtUp = Vector3.Cross(vtAirVelDir, vtLeft);
		vtUp.Normalize(); 

		//Force vectors
		Vector3 vtLift, vtDrag, vtFinalF;

		//Angle of wing from velocity
		float fAngle = Vector3.Angle(vtNrm,vtAirVelDir)-90;//Get the angle of surface to air vel vector
		// fAngle runs from -90 to 90 and is zero when the flow runs along the surface; a flow 30
		// degrees off the surface gives a magnitude of 30 and fNormAngle 0.333, and its sign sets
		// which way lift points.
		float fNormAngle = Mathf.Abs(fAngle/90f);
		float fLiftCalc=acLift.Evaluate(fNormAngle)*fLiftFac*Mathf.Sign(fAngle);//Calculate the Lift Coefficent using a curve and multiply by factor.
		vtLift = fLiftCalc * fConstFac*fAirVelSqrdMag* vtUp*fArea; //Calculate Lift force
		float fDragCalc=acDrag.Evaluate(fNormAngle)*fArea*fDragFac+acDrag.Evaluate(1f-fNormAngle)*fDragAreaOffset*fDragFacZ;// Calculate the Drag
		vtDrag = (-vtAirVelDir*fDragCalc)*fConstFac*fAirVelSqrdMag;
		vtFinalF = vtDrag+vtLift;

		// The summed force is limited to a magnitude of 1000 before it is applied at the lift
		// point.
		vtFinalF = Vector3.ClampMagnitude(vtFinalF,fMaxForce);//Clamp the forces
		//Apply Force
		rbObj.AddForceAtPosition(vtFinalF,vtLiftPoint);

		//Render arrows
		if (bDrawGizmos)
		{
			if (bisWind)Debug.DrawRay (vtLiftPoint, wind.GetWind (vtLiftPoint) * 10, Color.grey);
			Debug.DrawRay (vtLiftPoint, vtLift / 5, Color.green);
			Debug.DrawRay (vtLiftPoint, vtDrag / 5, Color.red);
			Debug.DrawRay (rbObj.worldCenterOfMass, Vector3.up * 3, Color.blue);
			Debug.DrawRay (vtLiftPoint, Vector3.up*3, Color.magenta);
		}
	}
}
