/*
 * Turns the model's optional smoke particle system on and off from Receiver channel 8 each frame,
 * and scales particle start speed with MotorControl.vtAirThrustVel.
 */
using UnityEngine;

public class ModelAccessories : MonoBehaviour {

    public ParticleSystem psSmoke;
    ParticleSystem.MainModule psMain;

    // Use this for initialization
    void Start () {
		if(psSmoke)
        {
            psMain = psSmoke.main;
        }
	}
	
	// Update is called once per frame
	void Update () {
		if(psSmoke)
        {
            if(Receiver.iInC8 == 1 && psSmoke.isEmitting == false)
            {
                psSmoke.Play();
            }

            if(Receiver.iInC8 == 0 && psSmoke.isEmitting == true)
            {
                psSmoke.Stop();
            }

            // Example: a thrust speed magnitude of 100 gives 100 × .005 + 1.5 = 2.
            psMain.startSpeed = MotorControl.vtAirThrustVel.magnitude * .005f + 1.5f;
        }
    }
}
