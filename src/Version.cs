/*
 * Writes the application version, prefixed with V, into this object's Text.
 */
using UnityEngine.UI;
using UnityEngine;

public class Version : MonoBehaviour {

  void Start () {
    Text tVersion = gameObject.GetComponent<Text>();
    tVersion.text = "V " + Application.version;
  }
}
