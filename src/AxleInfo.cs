/*
 * Serializable bundle linking a wheel collider to its visual object and rigidbody.
 */
using UnityEngine.Audio;
using UnityEngine;

[System.Serializable]
public struct AxleInfo {
  public WheelCollider whColl;
  public GameObject goWheel;
  public Rigidbody rbWheel;
}
