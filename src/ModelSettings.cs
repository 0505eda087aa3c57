/*
 * Holds per-model data for menus, pricing and flight; CamControl reads followDist, onBoardPos and
 * standPos from it when a model becomes active.
 */
using UnityEngine;

public class ModelSettings : MonoBehaviour
{
	//General
	public string modelName;
	public int iD;
	public ModelType modelType;

	[Space]
	[Header ("--------Menu--------")]

	//Menu Profile
	[TextArea]
	public string specs;
	
	[TextArea]
	public string description;
	
	public float menuZoom=50;
	
	public float menuCamDist=1;

	[Space]
	public Vector3 menuPos;
	public Vector3 menuRot;
	
	public float menuCamTAlt = 0.2f;
	public bool locked;

	public bool wIP;

	//Cost
	public int price=1000;
	public float moneyCoeff=1;
	public float costPerPart=0.5f;

	
	[Header ("--------GamePlay--------")]
	//Gameplay
	public float elevatorTrim;
	public float payload;
	public Vector2 newCoM;
	/// <summary>
	/// Local to the model's rigidbody transform for the on-board camera, whereas standPos below is
	/// used as a world position.
	/// </summary>
	public Vector3 onBoardPos;
	
	//Camera and FOV
	public Vector3 standPos=new Vector3(0,1.75f,-8);
	public float fFOV = 30;
	public float minHeight=1;
	public float followDist=4;

	public enum ModelType
	{
		Plane,
		Aerobatic,
		Glider,
		Quadcopter,
		Helicopter
	}
}
