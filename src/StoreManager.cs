/*
 * Handles in-app purchase callbacks. A completed purchase maps the product id to a coin amount and
 * credits it through MenuManager. It also sets the removeAds flag and, after half a second, closes
 * the store and shows the congratulations panel with the amount. A failure shows the failure panel
 * with the reason.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class StoreManager : MonoBehaviour {
  public GameObject goStore,goNoCoins,goCongrats;
  public GameObject goPFailed;
  public Text tCongratsTxt,tFailedTxt;
  int iCash;

  void Awake() {
    // Each new instance overwrites the static, so the most recently awoken StoreManager receives
    // calls through Instance.
    StoreManager.Instance = this;
  }

  public static StoreManager Instance { get; set; }

  public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
    // AskMoney is set on both success and failure.
    PlayerPrefs.SetInt("AskMoney",1);
    OCPFailed();
    tFailedTxt.text = failureReason.ToString();
  }

  public void OnPurchaseCompleted(Product product) {
    PlayerPrefs.SetInt("AskMoney",1);
    if (product != null) {
      string str = product.definition.id;
      if (str == "cash_250") {
        iCash = 250;
      } else if (str == "cash_500") {
        iCash = 500;
      } else if (str == "cash_1000") {
        iCash = 1000;
      } else if (str == "cash_10000") {
        iCash = 10000;
      } else {
        print("invalid product id");
      }
      Common();
    }
  }

  void Common() {
    MenuManager.Instance.AddMoney(iCash);
    if (!PlayerPrefs.HasKey("removeAds")) {
      PlayerPrefs.SetInt("removeAds", 1);
    }
    // The delay runs as a coroutine on this object, so deactivating it first would stop the panel
    // switch.
    StartCoroutine(Wait(0.5f));
  }

  System.Collections.IEnumerator Wait(float time) {
    yield return new WaitForSeconds(time);
    OpenCloseStore();
    OpenCloseCongrats();
    // The N0 format adds group separators; 10000 shows as 10,000 in an English culture.
    tCongratsTxt.text = iCash.ToString("N0") + " !";
  }

  public void OCNoCoins() { OpenCloseObject(goNoCoins); }
  public void OCPFailed() { OpenCloseObject(goPFailed); }
  public void OpenCloseCongrats() { OpenCloseObject(goCongrats); }
  public void OpenCloseStore() { OpenCloseObject(goStore); }
  void OpenCloseObject (GameObject go) { go.SetActive(!go.activeInHierarchy); }
}
