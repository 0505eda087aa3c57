/*
 * Steers a paraglider by offsetting the spring strength of its control joints from values cached
 * in Start: receiver channel 1 steers and channel 2 brakes.
 */
using UnityEngine;

public class ParagliderControl : MonoBehaviour 
{
	public SpringJoint[] sjControl;
	public float fSteerFac, fBrakeFac;
	float[]fSpringChange,fSpringOrig;

	// Use this for initialization
	void Start () 
	{
		fSpringChange=new float[sjControl.Length];
		fSpringOrig = new float[sjControl.Length];

		for(int i=0;i<sjControl.Length;i++) 
		{
			fSpringOrig[i]=sjControl[i].spring;
		}
	}
	
	void Update () 
	{
		float fCont1=Receiver.fInC1;
		float fCont2=Receiver.fInC2;

		// Needs at least three joints. Positive steer softens joint 0 and stiffens joint 2, so
		// steer 1 at factor 10 gives -10 and +10. Any further joints keep their original spring.
		fSpringChange[0]=-fCont1*fSteerFac+fCont2*fBrakeFac;
		fSpringChange[1]=fCont2*fBrakeFac;
		fSpringChange[2]=fCont1*fSteerFac+fCont2*fBrakeFac;

		print (fSpringChange[0]);
		for(int i=0;i<sjControl.Length;i++) 
		{
			sjControl[i].spring=fSpringChange[i]+fSpringOrig[i];
		}
	}
}
