/*
 * Orbits the menu camera around the world origin. A touch in the screen's central half sets orbit
 * speed from horizontal drag and camera height from vertical drag; with no touch it turns slowly
 * at a fixed rate. Field of view and look-at height ease toward MenuManager's static fZoom and
 * fAlt, which the shown model sets.
 */
using UnityEngine;

using UnityEngine.UI;


public class MenuCam : MonoBehaviour {
    public RectTransform rt;
    Camera cam;

    Vector3 vtLookPos;
    float fLookAlt;
    float fFoV;

    Vector3 vtRotAxis;
    float fRotVert;
    float fRotSpd;
    float fRotSpdTrgt;
    

    void Start () {
        cam = GetComponent<Camera>();
        fFoV = 60f;
        fLookAlt = 0.5f;

    }
	
	void Update () {
        MainMenu();
	}
    //Menu background
    void MainMenu()
    {
        // Handle screen touches.
        if (Input.touchCount > 0)
        {
            Vector3 vtTouchPos = Input.GetTouch(0).position;

            float h = Screen.height;
            float w = Screen.width;

            // A touch outside the central area leaves the previous orbit speed in place.
            if (vtTouchPos.y > h*0.25f && vtTouchPos.y < h * 0.75f && vtTouchPos.x > w * 0.25f && vtTouchPos.x < w * 0.75f)
            {
                fRotSpdTrgt = Input.GetTouch(0).deltaPosition.x * 0.13f;
                vtRotAxis = Vector3.up;

                fRotVert -= Input.GetTouch(0).deltaPosition.y*0.005f;
                // Dragging up lowers the camera; its height is kept within 0.2..4.
                fRotVert = Mathf.Clamp(fRotVert, 0.2f, 4f);
                transform.position = new Vector3(transform.position.x, fRotVert, transform.position.z);
            }

        }
        else
        {
            fRotSpdTrgt = 0.15f;
            vtRotAxis = Vector3.up;
        }

        fRotSpd = fRotSpdTrgt;
        
        
        // The angle is applied per frame, so the idle spin speed depends on frame rate.
        transform.RotateAround(Vector3.zero, vtRotAxis, fRotSpd);
        // SmoothStep with t 0.2 eases to 0.104, so each frame closes about 10% of the remaining
        // gap.
        fFoV = Mathf.SmoothStep(fFoV, MenuManager.fZoom, 0.2f);
        cam.fieldOfView = fFoV;

        fLookAlt = Mathf.SmoothStep(fLookAlt, MenuManager.fAlt, 0.2f);
        vtLookPos = new Vector3(0, fLookAlt, 0);
        transform.LookAt(vtLookPos);
        
    }
}
