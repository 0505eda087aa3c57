/*
 * Moves a camera around whichever rigidbody GameMan.rbActive holds, in one of three modes: 0
 * chases behind it, 1 watches it from a fixed stand position with distance-based zoom, and 2 rides
 * on board. Until a body is found, Update polls for it each frame. The chosen mode is kept in
 * PlayerPrefs under "Cam" and defaults to 1.
 */
using UnityEngine;

public class CamControl : MonoBehaviour 
{
	public Models models;
	public GameObject goObj, goProjectile;
	Rigidbody rbObj;
	Camera cam;
	Vector3 vtOnBoardPos, vtTargetPos, vtObjPos, vtObjDir, vtStandPos,vtTrgtRot,vtRot;
	float fCamFollowDist;
	public float fCamFollowHeight, fSnap, fZoomFac;
	float fStartFoV=27f, fFOV=60f;
	float fObjDist,fDistForce;
	int iCam;

	void Start () 
	{
		vtStandPos = transform.position;
		cam = GetComponent<Camera> ();
		if(PlayerPrefs.HasKey("Cam")) iCam = PlayerPrefs.GetInt("Cam");
		else iCam = 1;
	}

	void FindObj()
    {
		//Global
		if (GameMan.rbActive != null) 
		{
			rbObj = GameMan.rbActive;
			goObj = rbObj.gameObject;

			//Get Modelsettings
			ModelSettings ms = goObj.GetComponentInParent<ModelSettings> ();
			fCamFollowDist = ms.followDist;
			vtOnBoardPos = ms.onBoardPos;
			vtStandPos = ms.standPos;
			vtTargetPos = rbObj.transform.position;

			//Set cam
			OnChangeCam (iCam);
		}
    }

	void Update()
	{
		if (rbObj != null)
		{
			Common();
			switch(iCam)
			{
				case 0:
					FollowObj();
					break;
				case 1:
					LookAtObj();
					break;
				case 2:
					OnBoard();
					break;
				default:
					FollowObj();
					break;
			}
		}
        else
        {
			FindObj();
        }
	}

	void Common()
	{
		vtObjPos = goObj.transform.position;
		cam.fieldOfView = fFOV;
		fObjDist = Vector3.Distance (transform.position, vtObjPos);
		if (fObjDist <= 0.001f) fObjDist = 0.001f;
	}

	void FollowObj()
	{
		if (rbObj.velocity.magnitude >0.5f) vtObjDir = rbObj.velocity.normalized;
		else vtObjDir = goObj.transform.forward;
		// The camera sits behind the travel direction horizontally and is raised by
		// fCamFollowHeight times the distance: direction (0,0,1), height 0.5 and distance 4 give
		// an offset of (0,2,-4).
		vtTargetPos = vtObjPos - new Vector3(vtObjDir.x,-fCamFollowHeight,vtObjDir.z) * fCamFollowDist;
		transform.position = vtTargetPos;
		transform.LookAt (vtObjPos);

	}

	void LookAtObj()
	{
		float fDist=Vector3.Distance(transform.position,vtObjPos);
		// Farther targets get a narrower view: a start of 27, distance 50 and factor 0.2 give 17
		// degrees, and the result is kept within 2 to 60.
		fFOV = Mathf.Clamp(fStartFoV-fDist*fZoomFac,2f,60);
		transform.LookAt (vtObjPos);
	}

	void OnBoard()
	{
		transform.position = rbObj.transform.TransformPoint(vtOnBoardPos);
		transform.eulerAngles = rbObj.transform.eulerAngles;
	}

	public void ChangeFOV(float fNewFOV)
	{
		fStartFoV = fNewFOV;
	}

	public void ChangeCam()
	{
		iCam ++;
		// Cycles through 0, 1 and 2, then back to 0.
		if (iCam == 3) iCam = 0;
		OnChangeCam(iCam);
	}

	void OnChangeCam(int camNo)
	{
		//Save preference
		PlayerPrefs.SetInt("Cam",camNo);

		//Set cam
		switch(camNo)
		{
			case 0:
				fFOV = 50f;
				cam.nearClipPlane = 0.1f;
				break;
			case 1:
				transform.position = vtStandPos;
				cam.nearClipPlane = 0.5f;
				break;
			case 2:
				cam.nearClipPlane = 0.01f;
				fFOV = 60f;
				break;
		}
	}
}
