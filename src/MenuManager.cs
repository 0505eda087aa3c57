/*
 * Runs the main menu: it loads the saved balance, shows first-run or later-run panels, and
 * displays one model from the Models list at a time with buy or fly buttons set by lock state.
 * Lock state is stored in PlayerPrefs under each model's iD plus "lock", copied into
 * ModelSettings.locked by LoadModel, and the first model is always unlocked. A rewarded video
 * becomes available fRewardWaitTime hours after the last one, tracked by hour-of-day and
 * day-of-year keys. FlyNow saves the chosen index as ActvObj and loads scene 1, where GameMan
 * reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using System;



public class MenuManager : MonoBehaviour {
    public static MenuManager Instance { get; set; }
    GameObject goMain;
    public GameObject goDisclamer;
    public GameObject goMoneyTut;
    public GameObject goStore;
    public GameObject goSelectModel;
    public GameObject settings;
    public GameObject buyBtn;
    public GameObject flyBtn;
    /// <summary>
    /// Compared with hour-of-day values, so it is measured in hours.
    /// </summary>
    public float fRewardWaitTime = 120f;
    public int iRewardAmount = 50;
    public Models mod;
    AnalyticsEventTracker aetTrackerBuyPlane;                               
    public AnalyticsEventTracker aetPlaneUsed;

    ModelSettings[] model;

    GameObject goActive;
    public Image imLock;
    public Image imPromo;
    public Image imAdLoad;
    public Text tModelName;
    public Text tModelSpecs;
    public Text tModelDesc;
    public Text tRewardTime;

    public Text tMoney;
    public Image imRAd;
    public static string sCurrPlaneName;
    public static float fZoom;
    public static float fAlt;
    public static float fDist;

    /// <summary>
    /// Hours left before the next reward; a negative value means the reward is ready.
    /// </summary>
    float fTimeUntilReward;
    /// <summary>
    /// Hour of day, as a fraction, when the last reward was taken.
    /// </summary>
    float fLastAdTime;
    public int iPromoModelNo;

    int iPlaneAmount;
    int iModel;
    int iMoney;

   
    /// <summary>
    /// Set once the countdown has run out and cleared after a reward; ShowRewardAd requires it.
    /// </summary>
    bool bAdReady;
    
    void Start () {
        Instance = this;

        aetTrackerBuyPlane = GetComponent<AnalyticsEventTracker>();

        //Load models from script
        model = mod.model;

        //GET MONEY
        if (PlayerPrefs.HasKey("Money"))
        {        
            iMoney = PlayerPrefs.GetInt("Money");
            
            //Skip the disclaimer on later runs
            Destroy(goDisclamer);
            fLastAdTime = PlayerPrefs.GetFloat("LastRewardTime");
        }
        else
        {
            iMoney = 0;
            goDisclamer.SetActive(true);
            goMoneyTut.SetActive(true);
            SetAdTimes();
            // SetAdTimes stamps now and sets the full wait, and this moves the last time back by
            // that wait. The next countdown then gives wait − now + (now − wait) = 0, so the first
            // reward is due at once in this session.
            fLastAdTime = (float)System.DateTime.Now.TimeOfDay.TotalHours- fTimeUntilReward;
          
            PlayerPrefs.SetInt("ActvObj", 0);
        }

        //GET HELP
        if (iMoney>15 && iMoney < 80 && !PlayerPrefs.HasKey("AskMoney")){
            // After the first start, the money tip shows once, only for balances of 16 to 79.
            goMoneyTut.SetActive(true);
            // The key makes the tip appear only once.
            PlayerPrefs.SetInt("AskMoney", 1);
        }
        else if (PlayerPrefs.HasKey("Money"))
        {
            // Later runs that don't qualify for the tip remove it.
            Destroy(goMoneyTut);
        }



        Application.targetFrameRate = -1;
        QualitySettings.vSyncCount = 0;
       
        tMoney.text = iMoney.ToString("N0");


        iModel = PlayerPrefs.GetInt("ActvObj");
        iPlaneAmount = model.Length;

        sCurrPlaneName = model[iModel].modelName;
        // Menu audio is muted; GameMan turns the volume back up in the flight scene.
        AudioListener.volume = 0f;
        
        goMain = GameObject.Find("Main");
        Physics.IgnoreLayerCollision(9, 10);
        Physics.IgnoreLayerCollision(11,10);
        Physics.IgnoreLayerCollision(9, 11);

        LoadModel(iModel);
    }
    

    void Update () {
        // The reward timer and its label update only while the main panel is shown.
        if (goMain.activeInHierarchy) { RewardAdTimer(); }
        
    }

    /// <summary>
    /// Recomputes hours left from the clock. On the same day the result is wait − now + last; one
    /// day later, 24 more hours have passed; any other day difference, such as across a new year,
    /// makes it ready. Example: wait 2, last 22.5 on day 100, now 0.5 on day 101 gives 2 − 0.5 +
    /// 22.5 − 24 = 0. Once the value goes negative, the ready branch runs until SetAdTimes resets
    /// it.
    /// </summary>
    void RewardAdTimer()
    {
        if(PlayerPrefs.HasKey("LastRewardTime") && fTimeUntilReward >= 0f)
        {
            if (Mathf.Abs(DateTime.Now.DayOfYear - PlayerPrefs.GetInt("LRDay")) > 0)
            {
                if (DateTime.Now.DayOfYear - PlayerPrefs.GetInt("LRDay") == 1)
                {
                    fTimeUntilReward = fRewardWaitTime - (float)System.DateTime.Now.TimeOfDay.TotalHours + fLastAdTime-24f;
                }
                else
                {
                    fTimeUntilReward = -1f;
                }
            }
            else
            {
                fTimeUntilReward = fRewardWaitTime - (float)System.DateTime.Now.TimeOfDay.TotalHours + fLastAdTime;
            }

            // The "0:" and "00:" custom formats append a colon; 1.5 hours renders as "1:30:00".
            tRewardTime.text = ((int)fTimeUntilReward).ToString("0:");
            tRewardTime.text += ((int)(fTimeUntilReward * 60) % 60).ToString("00:");
            tRewardTime.text += ((int)(fTimeUntilReward * 3600) % 60).ToString("00");
        }
        else
        {
            

            if (Advertisement.IsReady("rewardedVideo"))
            {
                if (imAdLoad.gameObject.activeInHierarchy) { imAdLoad.gameObject.SetActive(false); }
                
                // Alpha pulses between 1/3 and 1 to draw attention to the ready reward.
                imRAd.color = new Color(1f, 1f, 1f, (2f+Mathf.Sin(Time.time*5f))/3f);
            }
            else
            {
                if (!imAdLoad.gameObject.activeInHierarchy) { imAdLoad.gameObject.SetActive(true); }
                // The loading ring fills and wraps twice per second while the video is not loaded.
                imAdLoad.fillAmount = Time.time * 2f % 1f;
                imRAd.color = new Color(1f, 1f, 1f, 1f);
            }
            tRewardTime.text = "0:00:00";
            bAdReady = true;
        }
    }

    /// <summary>
    /// Passes AdResult as the callback, so the reward is granted only from that result.
    /// </summary>
    public void ShowRewardAd()
    {
        if (Advertisement.IsReady("rewardedVideo") && bAdReady) { Advertisement.Show(
            "rewardedVideo",
            new ShowOptions
            {
                resultCallback = AdResult
            }); }
    }

    /// <summary>
    /// Only a finished view pays. The full amount is paid if no reward was taken earlier today, and
    /// half otherwise with integer division (50 gives 25). A skipped or failed view leaves the
    /// timer unchanged.
    /// </summary>
    void AdResult(ShowResult result)
    {
        if(result == ShowResult.Finished)
        {
            imRAd.color = new Color(1f, 1f, 1f,1f);
            if (PlayerPrefs.GetInt("LRDay") != DateTime.Now.DayOfYear)
            {
                AddMoney(iRewardAmount);
            }
            else
            {
                AddMoney(iRewardAmount / 2);
            }
            SetAdTimes();
            bAdReady = false;
            if (imAdLoad.gameObject.activeInHierarchy) { imAdLoad.gameObject.SetActive(false); }
            
        }
    }



    /// <summary>
    /// Grants the given amount and restarts the timer directly, without the day check in AdResult.
    /// </summary>
    public void OnAdComplete(int iReward)
    {
        
        SetAdTimes();
        imRAd.color = new Color(1f, 1f, 1f, 1f);
        iMoney+=iReward;
        tMoney.text = iMoney.ToString("N0");
        PlayerPrefs.SetInt("Money", iMoney);

        bAdReady = false;
        if (imAdLoad.gameObject.activeInHierarchy) { imAdLoad.gameObject.SetActive(false); }
        
    }

    /// <summary>
    /// Negative amounts subtract; the balance is saved on every change.
    /// </summary>
    public void AddMoney(int iAmount)
    {
        iMoney += iAmount;        
        tMoney.text = iMoney.ToString("N0");
        PlayerPrefs.SetInt("Money", iMoney);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Stamps the current hour and day and restarts the countdown at the full wait.
    /// </summary>
    void SetAdTimes()
    {
        float fHr = (float)System.DateTime.Now.TimeOfDay.TotalHours;
        int day = System.DateTime.Now.DayOfYear, year = System.DateTime.Now.Year;
        
        PlayerPrefs.SetFloat("LastRewardTime", fHr);
        PlayerPrefs.SetInt("LRDay",day );
        PlayerPrefs.SetInt("LRYear", year);

        fLastAdTime = fHr;
        fTimeUntilReward = fRewardWaitTime;
    }
    /// <summary>
    /// Locked models cannot be flown. sCurrPlaneName is set before the analytics event fires.
    /// </summary>
    public void FlyNow()
    {

        if (!model[iModel].locked)
        {
            sCurrPlaneName = model[iModel].modelName;
            aetPlaneUsed.TriggerEvent();
            PlayerPrefs.SetInt("ActvObj", iModel);
            SceneManager.LoadScene(1);
        }
    }

    /// <summary>
    /// Switches between the main and selector panels. If the shown model is locked, it reverts to
    /// the saved active model. Opening from the main panel shows the promo model if its lock key
    /// has never been created. ActvObj is saved before the promo switch, so the promo does not
    /// become the active model.
    /// </summary>
    public void ModelSelectMenu()
    {
        //Current select plane
        
        if (model[iModel].locked)
        {
            Destroy(goActive);
            iModel = PlayerPrefs.GetInt("ActvObj");
            LoadModel(iModel);
        }
        PlayerPrefs.SetInt("ActvObj", iModel);
        
        //Show promo
        if(!PlayerPrefs.HasKey(model[iPromoModelNo].iD + "lock") && goMain.activeInHierarchy)
        {
            iModel=iPromoModelNo;
            LoadModel(iPromoModelNo);
        }
        

        //Menu status
        goMain.SetActive(!goMain.activeInHierarchy);
        goSelectModel.SetActive(!goSelectModel.activeInHierarchy);
    }

    public void OnFB()
    {
        //Like facebook page
        if (!PlayerPrefs.HasKey("LikedFB"))
        {
            StartCoroutine(Wait(1.5f));
        }
    }

    /// <summary>
    /// Credits the promo model's price and then buys it, so the purchase costs nothing. If
    /// BuyPlane's conditions fail, only iMoney grows.
    /// </summary>
    IEnumerator Wait(float time)
    {
        yield return new WaitForSeconds(time);
        iMoney += model[iPromoModelNo].price;
        BuyPlane(iPromoModelNo);
        PlayerPrefs.SetInt("LikedFB", 1);

    }

    /// <summary>
    /// Freezes time while settings are open; the main panel toggles opposite to it.
    /// </summary>
    public void SettingsMenu()
    {
        goMain.SetActive(!goMain.activeInHierarchy);
        settings.SetActive(!settings.activeInHierarchy);
        if (settings.activeInHierarchy)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;

        }
        
    }

    public void OCStore()
    {
        goStore.SetActive(!goStore.activeInHierarchy);
    }

    /// <summary>
    /// Wraps from the last model to the first.
    /// </summary>
    public void NextModel()
    {
        iModel++;
        if (iModel > iPlaneAmount - 1) { iModel = 0; }
        LoadModel(iModel);
    }

    /// <summary>
    /// Wraps from the first model to the last.
    /// </summary>
    public void PrevModel()
    {
        iModel--;
        if (iModel < 0) { iModel = iPlaneAmount - 1; }
        LoadModel(iModel);
    }

    /// <summary>
    /// Replaces the displayed model. A stored lock value of 1 unlocks, index 0 is always unlocked
    /// and saved as such, and any other model is locked. The result is written to the ModelSettings
    /// component itself, so later model[i].locked reads see it.
    /// </summary>
    void LoadModel(int i)
    {
        Destroy(goActive);
        ModelSettings ms = model[i];
             
        // A model's first visit creates its key as 0, which also keeps ModelSelectMenu from
        // showing the promo again once the promo has been viewed.
        if (!PlayerPrefs.HasKey(ms.iD + "lock")){PlayerPrefs.SetInt(ms.iD + "lock", 0);}

        if (PlayerPrefs.GetInt(ms.iD + "lock") == 1)
        {
            ms.locked = false;
        }
        else if (i == 0)
        {
            ms.locked = false;
            PlayerPrefs.SetInt(ms.iD + "lock", 1);
        }
        else
        {
            ms.locked = true;

        }

        
        imLock.gameObject.SetActive(ms.locked && !ms.wIP);
        // The promo badge checks iModel, so callers set iModel before calling.
        imPromo.gameObject.SetActive(ms.locked && !ms.wIP && iModel==iPromoModelNo);
        buyBtn.SetActive(model[i].locked && !ms.wIP);
        flyBtn.SetActive(!model[i].locked && !ms.wIP);

        


        // Static values read by MenuCam to frame this model.
        fDist = ms.menuCamDist;
        fZoom = ms.menuZoom;
        fAlt = ms.menuCamTAlt;
        goActive = Instantiate(ms.gameObject, ms.menuPos, Quaternion.Euler(ms.menuRot));
               
        // Work-in-progress models show placeholder text and no buy or fly button.
        if (!ms.wIP)
        {
            tModelName.text = ms.modelName;
            tModelSpecs.text = ms.price.ToString("N0") + " | " + model[i].specs;
            tModelDesc.text = ms.description;
        }
        else
        {
            tModelName.text = "!?!?!?";
            tModelSpecs.text = "WORK IN PROGRESS...";
            tModelDesc.text = "Share RC Flight Sim with your friends to help the development!";
        }

    }

    public void BuyCurrPlaneBtn()
    {
        BuyPlane(iModel);
    }

    /// <summary>
    /// Buys when the balance covers the price and the model is locked and not a work in progress;
    /// it deducts and saves through AddMoney and stores the unlock. Example: price 100 and balance
    /// 100 buys; a balance of 60 opens the no-coins panel instead.
    /// </summary>
    void BuyPlane(int i)
    {

        
        if (iMoney >= model[i].price && model[i].locked && !model[i].wIP)
        {
            aetTrackerBuyPlane.TriggerEvent();
            AddMoney(-model[i].price);
            model[i].locked = false;
            imLock.gameObject.SetActive(model[i].locked);
            buyBtn.SetActive(model[i].locked);
            flyBtn.SetActive(!model[i].locked);
            PlayerPrefs.SetInt(model[i].iD + "lock", 1);
        }
        else if (iMoney <= model[i].price && model[i].locked && !model[i].wIP)
        {
            StoreManager.Instance.OCNoCoins();
        }
    }
}
