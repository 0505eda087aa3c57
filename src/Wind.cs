/*
 * Models ambient wind with random gusts. Start sets a calm default, or 180° at 5.15 m/s when the
 * active model appears in fGliderNo. Update drifts the current speed and direction toward random
 * gust targets, picking a new one each time the previous is reached. GetWind returns a
 * terrain-following wind vector for a world point, zero when calm.
 */
using UnityEngine;
using UnityEngine.UI;

public class Wind : MonoBehaviour {
  public Terrain terrain;
  Vector3 vtWindDir;
  public float[] fGliderNo;
  public float fWindDir;
  public float fWindSpd;
  public GameObject goNeedle;
  public Slider sWindSpd;
  public Text tWindSpd;
  public float fGustMag;
  public float fGustFreq;
  public float fSlopeResolution;
  Rigidbody rbModel;
  public static float fWindSpdCurr;
  Vector3 vtWindDirTrgt , vtWindDirCurr;
  const float fMinWindSpd = 0.01f;
  float fTerrainSlope;
  const float	fMstoKnots = 1.94384f;
  float fWindSpdTrgt;

  void Start() {
    ChangeDir(0);
    ChangeSpd(0);
    bool isSet = false;
    for (int i = 0 ; i < fGliderNo.Length && !isSet ; ++i) { 
      if (GameMan.iActiveModel == fGliderNo[i]) {
        ChangeDir(180);
        ChangeSpd(5.15f);
        isSet = true;
      }
    }
    // The current values start at the base values, so gusting begins from steady wind.
    fWindSpdCurr = fWindSpd;
    vtWindDirCurr = vtWindDir;
  }

  void Update () {
    if (fWindSpd > fMinWindSpd) {
      // A new target is chosen once the current speed is within 0.1 of the old one. The range
      // -0.5·gust to +1·gust skews gusts upward.
      if (Mathf.Abs(fWindSpdCurr - fWindSpdTrgt) < 0.1f) {
        fWindSpdTrgt = fWindSpd + Random.Range (-fGustMag * 0.5f,fGustMag);
      }
      // fGustFreq is used as the interpolation fraction, so larger values reach the target faster.
      fWindSpdCurr = Mathf.SmoothStep(fWindSpdCurr,fWindSpdTrgt,fGustFreq);
      if (Mathf.Abs((vtWindDirCurr - vtWindDirTrgt).magnitude) < 0.1f) {
        vtWindDirTrgt = vtWindDir + new Vector3(Random.Range(-fGustMag,fGustMag)*0.3f,Random.Range(-fGustMag,fGustMag)*0.2f,Random.Range(-fGustMag,fGustMag)*0.3f);
      }
      vtWindDirCurr = Vector3.MoveTowards(vtWindDirCurr,vtWindDirTrgt,fGustFreq*0.3f);
      vtWindDirCurr.Normalize();
    }
  }

  public Vector3 GetWind(Vector3 worldPoint) {
    if (fWindSpd <= fMinWindSpd) {
      return Vector3.zero;
    } else {
      // Terrain height is sampled at the point and fSlopeResolution ahead along the base
      // direction, so the wind tilts up or down with the slope. The gusting direction is not used
      // here.
      Vector3 vtFwdPoint = worldPoint + vtWindDir * fSlopeResolution;
      Vector3 vtBckPoint = worldPoint;
      vtFwdPoint.Set(vtFwdPoint.x,terrain.SampleHeight(vtFwdPoint),vtFwdPoint.z);
      vtBckPoint.Set(vtBckPoint.x,terrain.SampleHeight(vtBckPoint),vtBckPoint.z);
      Vector3 vtSlope = (vtFwdPoint - vtBckPoint).normalized;
      return vtSlope * fWindSpdCurr;
    }
  }

  public void ChangeDir(float fNew) {
    if (goNeedle != null) {
      goNeedle.transform.eulerAngles = new Vector3(0,0,fNew);
    }
    // The angle is negated before the sine, so 0° gives +Z and 90° gives (-1,0,0).
    float fX = (-fNew) * Mathf.Deg2Rad;
    vtWindDir.Set(Mathf.Sin(fX),0,Mathf.Cos(fX));
    vtWindDir.Normalize();
  }

  public void ChangeSpd(float fNew) {
    fWindSpd = fNew;
    // Metres per second times 1.94384 gives knots; 5.15 m/s shows as 10.0 Knots.
    tWindSpd.text = "Wind Spd: " + (fWindSpd*fMstoKnots).ToString("0.0") + " Knots";
  }

}
