/*
 * Resets the saved "Money" value to zero, then destroys this panel's object.
 */
using UnityEngine;

public class DestroyPanel : MonoBehaviour 

{
    public void DestroyObj()
    {
        PlayerPrefs.SetInt("Money", 0);

        Destroy(gameObject);
    }
}
