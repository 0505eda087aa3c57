/*
 * Mixes Receiver channels into servo commands each physics step. Channel 5 selects a dual rate,
 * channel 6 drives the flaps and flaperons, and SendMessage sends the values to whichever servos
 * are assigned.
 */
using UnityEngine;

public class ServoControl : MonoBehaviour {
  public Servo sAL;
  public Servo sAR;
  public Servo sFL;
  public Servo sFR;
  public Servo sE;
  public Servo sR;
  public Servo sTG;
  public float fSens_Flaperons;

  float fC1,fC2,fC3,fC4,fC6,fFlaps,fFlaperons,fSens;
  bool bHasFlaps;

  void Start () {
    fFlaps = 0;
    // The flap toggle UI is hidden only when there is no flaperon sensitivity and neither flap
    // servo exists.
    if ( (fSens_Flaperons <= 0) && ((sFL == null) && (sFR == null)) ) {
      GameObject goFlapTgl = GameObject.FindGameObjectWithTag("FlapTgl");
      if (goFlapTgl != null) { goFlapTgl.SetActive(false); }
      bHasFlaps = false;
    }
    else { bHasFlaps = true; }
  }

  void FixedUpdate () {
    if (bHasFlaps) {
      fC6 = (Receiver.iInC6 * 0.5f);
      if ((sFL != null) && (sFR != null)) {
        // Flaps ease toward the target by 1.5% per step rather than snapping.
        fFlaps = Mathf.Lerp(fFlaps,fC6,0.015f);
      }
      fFlaperons = fC6* fSens_Flaperons;
    }
    // Channel 5 set to 1 halves stick sensitivity; set to 0, it keeps full throws.
    fSens = 1.0f - (Receiver.iInC5 * 0.5f);
    fC1 = Receiver.fInC1 * fSens;
    fC2 = Receiver.fInC2 * fSens;
    fC4 = Receiver.fInC4 * fSens;
    SendMessage();
  }

  void SendMessage () {
    if (sAL != null) { sAL.Signal(fC1+fFlaperons); }
    // The right aileron takes the flaperon offset with the opposite sign, so both ailerons droop
    // together.
    if (sAR != null) { sAR.Signal(fC1-fFlaperons); }
    if (sFL != null) { sFL.Signal(fFlaps); }
    if (sFR != null) { sFR.Signal(fFlaps); }
    if (sE != null) { sE.Signal(fC2); }
    if (sR != null) { sR.Signal(fC4); }
    if (sTG != null) {sTG.Signal(fC4); }
  }
}
