/*
 * Writes the rigidbody's speed in km/h (m/s × 3.6) and its height on two lines into the Info_Txt
 * text every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class RealtimeInfo : MonoBehaviour {

  Rigidbody rb;
  Text tInfo;
  
  void Start () {
    rb = GetComponent<Rigidbody>();
    tInfo = GameObject.Find("Info_Txt").GetComponent<Text>();
  }


  void Update () {
    OnScreenInfo();
  }

  void OnScreenInfo() {
    tInfo.text = (rb.velocity.magnitude * 3.6f).ToString("0.0\n") + rb.transform.position.y.ToString("0.0");
  }
}
