/*
 * Loads saved preferences into the settings menu sliders and labels, and applies them on start.
 * The public slider callbacks apply each change and save it to PlayerPrefs. Gnrl, Cntrl and Dsply
 * switch which of the three panels is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour {
  public GameObject gnrl, cntrl, dsply;
  public Terrain[] terrain;
  public Slider slSolverIter,slMode,slDetailDense,slVeiwDist,slQuality;
  public Text tMode,tSolverIter,tDetailDens,tVeiwDist,tQuality;

  public float[] resScale;
  float screenW;

  void Start () {
    if (!PlayerPrefs.HasKey("ScreenW")) {
      // The native screen size is saved only on first run, so later resolutions are always scaled
      // from it rather than from an already reduced size.
      PlayerPrefs.SetInt("ScreenW",Screen.width);
      PlayerPrefs.SetInt("ScreenH",Screen.height);
    }
    // Only the first terrain in the array is read or changed.
    slDetailDense.value = terrain[0].detailObjectDensity;
    slVeiwDist.value = 1000; 
    if (PlayerPrefs.HasKey("SIter")) {
      Physics.defaultSolverIterations = PlayerPrefs.GetInt("SIter");
      tSolverIter.text = "Physics Quality: " + Physics.defaultSolverIterations;
      slSolverIter.value = Physics.defaultSolverIterations ; 
    } else {
      tSolverIter.text = "Physics Quality: " + Physics.defaultSolverIterations;
      slSolverIter.value = Physics.defaultSolverIterations ; 
    }
    // resScale must have an entry for every quality index that can be saved or selected.
    if (PlayerPrefs.HasKey("Quality")) {
      int iQ = PlayerPrefs.GetInt("Quality");
      slQuality.value = iQ;
      tQuality.text = "Quality Level: " + QualitySettings.names[(int)slQuality.value];
      // Resolution is the stored size times the level's scale; for example, 1920×1080 with a scale
      // of 0.5 gives 960×540.
      Screen.SetResolution((int)(PlayerPrefs.GetInt("ScreenW")*resScale[iQ]),(int)(PlayerPrefs.GetInt("ScreenH")*resScale[iQ]),true); 
    } else {
      // Quality level 2 becomes the saved default when no preference exists.
      PlayerPrefs.SetInt("Quality",2);
      slQuality.value = 2;
      QualitySettings.SetQualityLevel(2,true);
      Screen.SetResolution((int)(PlayerPrefs.GetInt("ScreenW")*resScale[2]),(int)(PlayerPrefs.GetInt("ScreenH")*resScale[2]),true); 
      tQuality.text = "Quality Level: " + QualitySettings.names[2];
    }
    if (PlayerPrefs.HasKey("Mode")) {
      int iM = PlayerPrefs.GetInt("Mode");
      tMode.text = "Mode: " + iM;
      slMode.value = iM;
    } else {
      // With no saved mode, the default of 2 is saved but the slider is left unchanged.
      PlayerPrefs.SetInt("Mode",2);
      tMode.text = "Mode: 2";
    }
  }

  public void ChangeSolverIterations (float fNew) {
    int iNew = (int)fNew;
    Physics.defaultSolverIterations = iNew;
    // Velocity iterations are set to the same count as position iterations.
    Physics.defaultSolverVelocityIterations = iNew;
    tSolverIter.text = "Physics Quality: " + iNew;
    PlayerPrefs.SetInt("SIter",iNew);
  }

  public void ChangeMode (float fNew) {
    int iNew = (int)fNew;
    tMode.text = "Mode: " + iNew;
    PlayerPrefs.SetInt("Mode",iNew);
  }

  public void DetailDensity (float fNew) {
    terrain[0].detailObjectDensity = fNew;
    // The label shows density with three decimals, as in 0.250.
    tDetailDens.text = "Grass/Trees Density: " + fNew.ToString("N3");
  }

  public void VeiwDist (float fNew) {
    int iNew = (int)fNew;
    // This only relabels the slider; nothing else in the scene changes.
    tVeiwDist.text = "Veiw Distance: " + iNew + " m";
  }

  public void Volume (float fNew) {
    // Sets the global listener volume, so every audio source is scaled.
    AudioListener.volume = fNew;
  }

  public void ChangeQuality (float fNew) {
    int iNew = (int)fNew;
    QualitySettings.SetQualityLevel(iNew,true);
    tQuality.text = "Quality Level: " + QualitySettings.names[iNew];
    PlayerPrefs.SetInt("Quality",iNew);
    // Quality level and resolution are applied together, so picking a level also rescales the
    // screen.
    Screen.SetResolution((int)(PlayerPrefs.GetInt("ScreenW")*resScale[iNew]),(int)(PlayerPrefs.GetInt("ScreenH")*resScale[iNew]),true);
  }

  public void Gnrl () {
    gnrl.SetActive(true);
    cntrl.SetActive(false);
    dsply.SetActive(false);
  }

  public void Cntrl () {
    gnrl.SetActive(false);
    cntrl.SetActive(true);
    dsply.SetActive(false);
  }

  public void Dsply () {
    gnrl.SetActive(false);
    cntrl.SetActive(false);
    dsply.SetActive(true);
  }
}
