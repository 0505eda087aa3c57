/*
 * Holds the model list that both menu and flight managers read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Models : MonoBehaviour {
    public ModelSettings[] model;

}
