/*
 * Persists across scene loads, remembers the saved balance at startup, and on quit stores the
 * difference in iMoneyGain before firing the attached analytics event.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class GameTracker : MonoBehaviour {

    AnalyticsEventTracker aetMoneyTrack;
   
    public int iMoneyGain;
    int iStartMoney;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        aetMoneyTrack = GetComponent<AnalyticsEventTracker>();
        iStartMoney = PlayerPrefs.GetInt("Money");
    }
    private void OnApplicationQuit()
    {
        iMoneyGain = PlayerPrefs.GetInt("Money")- iStartMoney;
        aetMoneyTrack.TriggerEvent();
    }

}
