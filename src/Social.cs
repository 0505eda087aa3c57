/*
 * Shows a rate or like prompt and opens external pages. Start reveals the like prompt once, when
 * saved Money exceeds 81 and the AskRate flag is unset. In every other case it destroys both
 * prompt objects.
 */
using UnityEngine;

public class Social : MonoBehaviour {

  public GameObject goAskRate,goAskLike;
  public string playStoreLink;
  public string playStoreLinkWeb;
  public string fbPageWEB;
  public string fbPage;
  public string gPlusPage;

  void Start () {
    if ((PlayerPrefs.GetInt("Money") > 81) && (!PlayerPrefs.HasKey("AskRate"))) {
      goAskLike.SetActive(true);
      // Saving AskRate keeps the prompt from appearing on later launches.
      PlayerPrefs.SetInt("AskRate",1);
    } else {
      Destroy(goAskRate);
      Destroy(goAskLike);
    }
  }

  public void DeleteAllKeys () {
    // Erases every saved key, including settings, money and prompt flags.
    PlayerPrefs.DeleteAll();
  }

  public void RateButton () {
    Application.OpenURL(playStoreLink);
  }

  public void FBButton () {
    float fClickTime = Time.timeSinceLevelLoad;
      Application.OpenURL(fbPage);
    if (Time.timeSinceLevelLoad - fClickTime <= 1.0f) {
      Application.OpenURL(fbPageWEB);
    }
  }

  public void GPlusButton () {
    Application.OpenURL(gPlusPage);
  }

  public void OpenCloseObj (GameObject go) {
    // Toggles using activeInHierarchy, so an object under an inactive parent is always switched
    // on.
    go.SetActive(!go.activeInHierarchy);
  }
}
