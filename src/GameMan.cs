/*
 * Runs the flight scene. Start loads the saved balance and active model index from PlayerPrefs,
 * finds or spawns the model, caches its Fuselage rigidbody in the static rbActive, and records its
 * joints. Each frame, Money builds a fractional gain from the craft's height, speed, spin and
 * bank, and turns each full unit into one coin. ResetScene and ToMenu charge for joints lost since
 * Start and save the balance before loading a scene. The UI callbacks toggle pause, the tutorial
 * and slow motion through Time.timeScale and fGamePlayTimeScale, and forward switch states to
 * Receiver's static channel fields.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;


public class GameMan : MonoBehaviour {
    /// <summary>
    /// Static so other scripts can reach the flying body; Money reads it every frame, so Start must
    /// have set it.
    /// </summary>
    public static Rigidbody rbActive;
    private GameObject goActive;
    public GameObject goAcroBtn;
    public GameObject goControlTut;
    private Text tMoney;
    public Text tFPS;
    public Image imMGain;
    public GameObject pauseMenu;
    public GameObject gameUI;
    
    public Models mod;
    private ModelSettings [] model;
    /// <summary>
    /// Joints under the model as counted at Start; CheckBrokenParts compares this count with the
    /// current one to price lost parts.
    /// </summary>
    private Joint[] joints;
    public static int iActiveModel;
    public Terrain terrain;
    public float fMinAdTime = 12f;

    /// <summary>
    /// Progress toward the next coin, kept between 0 and 1 because Money resets it on reaching 1;
    /// also used as the fill of imMGain.
    /// </summary>
    float fMoneyGain;
    int iMoney;
    /// <summary>
    /// Speed chosen through SlowMotion. It scales money gain directly, and becomes Time.timeScale
    /// only when the pause menu closes.
    /// </summary>
    float fGamePlayTimeScale=1f;
    bool bFlying;

    /// <summary>
    /// True for quadcopter, glider and helicopter types, which get no bonus for flying slowly.
    /// </summary>
    bool bNoSlowMoney;

    /// <summary>
    /// The timeScale reset at the end of Start keeps time stopped while the first game's tutorial
    /// panel is showing.
    /// </summary>
    void Start() {

        //Load models
        model = mod.model;

        //First game tut
        if(!PlayerPrefs.HasKey("firstGame"))
        {
            // The key is written before the tutorial opens, so the tutorial appears only when the
            // key is missing.
            PlayerPrefs.SetInt("firstGame", 1);
            OCControlTut();
        }
        
        //GET MONEY
        if (PlayerPrefs.HasKey("Money"))
        {
            iMoney = PlayerPrefs.GetInt("Money");
        }
        else
        {
            iMoney = 0;
        }
       
        

        // A value of -1 asks for the platform's default frame rate, and turning off vSync stops it
        // from capping that rate.
        Application.targetFrameRate = -1;
        QualitySettings.vSyncCount = 0;
        tMoney = GameObject.Find("Money_Txt").GetComponent<Text>();
        
       
        tMoney.text = iMoney.ToString("N0");

        // GetInt returns 0 for a missing key, so the first model is used by default.
        iActiveModel = PlayerPrefs.GetInt("ActvObj");
        // Layer collision settings are global to the physics engine and stay in effect after this
        // scene.
        Physics.IgnoreLayerCollision(9, 10);
        Physics.IgnoreLayerCollision(11,10);
        Physics.IgnoreLayerCollision(9, 11);
        AudioListener.volume = 1f;

        //Load plane
        goActive = GameObject.FindWithTag("Model");
        // A model already in the scene and tagged Model is used as it is; otherwise the saved
        // index chooses one to spawn. Either way, the physics body must be a child named Fuselage.
        if (goActive)
        {
            rbActive = goActive.transform.Find("Fuselage").GetComponent<Rigidbody>();
        }
        else
        {
            LoadModel(iActiveModel);
        }

        // Compares the enum's name text. The single | evaluates all three tests, and for bools
        // gives the same result as ||.
        bNoSlowMoney = model[iActiveModel].modelType.ToString() == "Quadcopter" | model[iActiveModel].modelType.ToString() == "Glider" | model[iActiveModel].modelType.ToString() == "Helicopter";

        if(model[iActiveModel].modelType.ToString() == "Quadcopter")
        {
            goAcroBtn.SetActive(true);
        }


        // Counted after the model exists, so this is the intact baseline for CheckBrokenParts.
        joints = goActive.GetComponentsInChildren<Joint>();
        Time.timeScale = goControlTut.activeInHierarchy ? 0f : 1f;
        fGamePlayTimeScale = 1f;
        // Raises the engine's default angular speed cap of 7 rad/s so fast spins are not clipped.
        rbActive.maxAngularVelocity = 1000f;
    }

    /// <summary>
    /// Spawns model i's prefab at the prefab's own stored pose and sets rbActive; i must be a valid
    /// index into model.
    /// </summary>
    void LoadModel(int i)
    {
        goActive = Instantiate(model[i].gameObject);
        rbActive = goActive.transform.Find("Fuselage").GetComponent<Rigidbody>();
    }
    
    void Update () {

        Money();
        
    }


    /// <summary>
    /// Low flight pays faster because fDTime multiplies deltaTime by (10 − height) clamped to
    /// 1..10. At a height of 2 the factor is 8; at a height of 9 or more it is 1.
    /// </summary>
    void Money() {
        float fDTime;
        float fHgt;
        float fVSpd;
        float fRVel;
        float fBankAngle;

        // Height of the fuselage above the terrain surface beneath it, including the terrain
        // object's own y offset.
        fHgt = rbActive.transform.position.y - (terrain.SampleHeight(rbActive.transform.position) + terrain.transform.position.y);
        // Absolute difference between the body's overall speed and Wind.fWindSpdCurr; it is not a
        // vertical component.
        fVSpd = Mathf.Abs(rbActive.velocity.magnitude - Wind.fWindSpdCurr);
        fRVel = rbActive.angularVelocity.magnitude;
        // Tilt in degrees from world up: 0 when level, 90 on its side, 180 inverted.
        fBankAngle = Vector3.Angle(rbActive.transform.up, Vector3.up);

        fDTime = Time.deltaTime * Mathf.Clamp(10f - fHgt, 1f, 10f) * fGamePlayTimeScale;

       
            if(fHgt > model[iActiveModel].minHeight)
            {
                
                // Base rate: with moneyCoeff 1 and factor 1, this adds 0.05 per second, or one
                // coin in 20 s. The spin, slow-speed and bank terms below add to it; a 90° bank
                // adds 8100 × 0.0000015 ≈ 0.012 per second.
                fMoneyGain += 0.05f * fDTime * model[iActiveModel].moneyCoeff;
                

                
                //Fiying backwards and acroing
                if (fRVel > 6) { fMoneyGain += 0.15f * fDTime; }

                //Slowly
                if (fVSpd < 0.5f & !bNoSlowMoney) { fMoneyGain += 1f * fDTime * (2f-fVSpd); }
                
               

                
                //Banking ammount
                fMoneyGain += fBankAngle * fBankAngle * 0.0000015f * fDTime;

                

            }

            // A full unit becomes exactly one coin, and any amount above 1 is dropped rather than
            // carried over.
            if (fMoneyGain >= 1f)
            {
            iMoney++;
            fMoneyGain = 0f;
            // Only the label changes here; the balance is saved by PauseMenu, ResetScene and
            // ToMenu.
            tMoney.text=iMoney.ToString("N0");
            }

           
            
            imMGain.fillAmount = fMoneyGain;
        
    }

    /// <summary>
    /// Reloads the current scene. An ad may play only after 30 s in the level, with about an even
    /// chance. Damage is then charged and saved before the load.
    /// </summary>
    public void ResetScene()
    {
        ShowIntAd(30f, .5f);
        CheckBrokenParts();
        AudioListener.volume = 1f;
        // timeScale is global and survives scene loads, so a paused or slowed value would
        // otherwise carry over.
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);

    }

    /// <summary>
    /// Charges costPerPart for each joint gone since Start, truncates the charge to int, floors the
    /// balance at 0 and saves it. Example: 12 joints at Start, 9 now, cost 5 → 15 deducted.
    /// </summary>
    void CheckBrokenParts()
    {
        Joint[] newBuff = goActive.GetComponentsInChildren<Joint>();
        var brokenParts = joints.Length - newBuff.Length;
        var lossPerBroken = model[iActiveModel].costPerPart;
        iMoney -= (int)(brokenParts * lossPerBroken);
        
        if(iMoney < 0)
        {
            iMoney = 0;
        }
        PlayerPrefs.SetInt("Money", iMoney);
    }

    /// <summary>
    /// Plays the video only if it is loaded, the level has run longer than afterTime seconds, a
    /// random value in 0..1 exceeds ratePercent, and no removeAds key exists. A ratePercent of .4
    /// gives about a 60% chance.
    /// </summary>
    void ShowIntAd(float afterTime, float ratePercent)
    {
        if (Advertisement.IsReady("video") && Time.timeSinceLevelLoad > afterTime && Random.value > ratePercent && !PlayerPrefs.HasKey("removeAds"))
        {
            Advertisement.Show("video");
        }
    }

    /// <summary>
    /// Follows the same steps as ResetScene but loads build index 0, with a 1 s threshold and a
    /// lower ratePercent.
    /// </summary>
    public void ToMenu()
    {
        ShowIntAd(1f, .4f) ;
        CheckBrokenParts();
      AudioListener.volume = 1f;
        Time.timeScale = 1f;
        SceneManager.LoadScene(0);

    }

    /// <summary>
    /// Opening the panel saves money, mutes audio and freezes time. Closing it restores volume and
    /// the slow-motion speed rather than 1.
    /// </summary>
    public void PauseMenu()
    {
        pauseMenu.SetActive(!pauseMenu.activeInHierarchy);
        if (pauseMenu.activeInHierarchy)
        {
            PlayerPrefs.SetInt("Money", iMoney);
            AudioListener.volume = 0f;
            Time.timeScale = 0f;
        }
        else
        {
            AudioListener.volume = 1f;
            Time.timeScale = fGamePlayTimeScale;
          
        }
    }

    /// <summary>
    /// Takes a slider value divided by 4: an input of 4 gives normal speed and 2 gives half speed.
    /// </summary>
    public void SlowMotion(float fNew)
    {
        fGamePlayTimeScale = fNew / 4f;
    }

    /// <summary>
    /// Sets the trim on the Servo of the first object tagged Elevator; does nothing when no such
    /// object exists.
    /// </summary>
    public void Trim(float fNew)
    {
        var goElevator = GameObject.FindGameObjectWithTag("Elevator");
        if (goElevator != null) { goElevator.GetComponent<Servo>().fTrim = fNew; }
        
    }

    /// <summary>
    /// Time stops while the tutorial is open and resumes at 1, not at the slow-motion speed.
    /// </summary>
    public void OCControlTut()
    {
        goControlTut.SetActive(!goControlTut.activeInHierarchy);
        if (goControlTut.activeInHierarchy)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;

        }

    }

    /// <summary>
    /// Channel 5 switch: 1 when on, 0 when off.
    /// </summary>
    public void InC5(bool b)
    {
        if (b)
        {
            Receiver.iInC5 = 1;
            return;
        }
        Receiver.iInC5 = 0;
    }

    /// <summary>
    /// Channel 6 uses 2, not 1, for the on state.
    /// </summary>
    public void InC6(bool b)
    {
        if (b)
        {
            Receiver.iInC6 = 2;
            return;
        }
        Receiver.iInC6 = 0;
    }

    public void InC7(bool b)
    {
        if (b)
        {
            Receiver.iInC7 = 1;
            return;
        }
        Receiver.iInC7 = 0;
    }

    /// <summary>
    /// ModelAccessories watches channel 8 to start and stop smoke.
    /// </summary>
    public void InC8(bool b)
    {
        if (b)
        {
            Receiver.iInC8 = 1;
            return;
        }
        Receiver.iInC8 = 0;
    }
}
