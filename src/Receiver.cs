/*
 * Holds the control channel values in statics that other scripts read each frame. In the MainMenu
 * scene, Update plays a scripted stick animation through Menu. In other scenes it calls
 * VirtualJoy. Channel 8 starts and stops the child smoke particles, whose start speed follows a
 * static thrust vector.
 */
using UnityEngine;

public class Receiver : MonoBehaviour {
  
  ParticleSystem psSmoke;
  ParticleSystem.MainModule psMain;
  public static float fInC1,fInC2,fInC3,fInC4;
  public static bool bSend,bJoyIn;
  public static int iInC5,iInC6,iInC7,iInC8;

	void Start () {
    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu") { 
      bSend = false; 
    } else { bSend = true; }
    // Starts the throttle at its minimum.
    fInC3 = -1;
    iInC5 = 0;
    iInC6 = 0;
    iInC8 = 0;
    psSmoke = GetComponentInChildren<ParticleSystem>();
    if (psSmoke) {
      psMain = psSmoke.main;
    }
	}

	void Update () {
    if (psSmoke) {
      if ((iInC8 == 1) && (psSmoke.isEmitting == false)) {
        psSmoke.Play();
      }
      if ((iInC8 == 0) && (psSmoke.isEmitting == true)) {
        psSmoke.Stop();
      }
      // psMain is a struct handle, but setting its properties still updates the particle system.
      psMain.startSpeed = MotorControl.vtAirThrustVel.magnitude * 0.005f + 1.5f;
    }
    if (bSend) { 
      VirtualJoy();
    }
    else Menu();
	}

  void Joystick_0 () {
    fInC1 = Input.GetAxis("Channel_1");
    fInC2 = Input.GetAxis("Channel_2");
    fInC3 = Input.GetAxis("Channel_3"); 
    fInC4 = Input.GetAxis("Channel_4");   
  }

  void Menu () {
    fInC3 = -0.999f;
    // Aileron waves for π seconds, which is two full cycles of sin(4t), ending at zero.
    if (Time.time < 3.1415f) {
      fInC1 = Mathf.Sin(Time.time*4);
    } else fInC1 = 0; 
    // Rudder and elevator run until 3π/4 seconds, when cos(6t) reaches zero, so they stop without
    // a jump.
    if (Time.time < 2.3562f) {
      fInC4 = Mathf.Cos(Time.time*6);
      fInC2 = Mathf.Cos(Time.time*6);
    } else { 
      fInC4 = 0;
      fInC2 = 0; 
    }
    iInC5 = 0;
    iInC6 = 0;
    iInC7 = 0;
    iInC8 = 0;
  }

  void Keyboard () {
    fInC1 = Input.GetAxis("Channel_1K");
    fInC2 = -Input.GetAxis("Channel_2K");
    // The keyboard throttle is integrated from the raw axis at 3 units per second, then clamped to
    // -1..1.
    fInC3 += Input.GetAxisRaw("Channel_3K") * Time.deltaTime * 3;
    fInC3 = Mathf.Clamp(fInC3,-1.0f,1.0f);
    fInC4 = -Input.GetAxis("Channel_4K");
  }

  void VirtualJoy () {}
}
