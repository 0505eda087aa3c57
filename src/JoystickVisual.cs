/*
 * Drives one on-screen stick, set up as JoyL or JoyR by the object's name. SetMode reads the saved
 * Mode, default 2, and picks which two Receiver channels the stick's axes feed, and whether the
 * vertical axis holds its value when released. Each frame GetInput tracks one finger inside the
 * stick's screen rectangle, turns its offset from the rest point into values in −1..1, moves the
 * knob image and writes the values to Receiver. ShowInputs does the reverse, placing the knob from
 * Receiver values, and runs only when bGetInput is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoystickVisual : MonoBehaviour {
    Image imStick;
    /// <summary>
    /// Screen-space area of the stick, computed once in Start; a finger can only take control
    /// inside it.
    /// </summary>
    Rect rRect;
    Vector2 vtStickPosTrgt;
    Vector2 vtStickPos;
    Vector2 vtStickRestPos;
    
    int iVertChannel; int iHoriChannel;
    /// <summary>
    /// Half the rect's scaled height in pixels: the offset that maps to full deflection of 1.
    /// </summary>
    float fGridSideL;
    float fInV;
    float fInH;
    float fInX;
    float fInY;
    bool bGetInput;
    /// <summary>
    /// When true, the vertical axis keeps its last value on release instead of returning to 0.
    /// </summary>
    bool bVertStay;
    bool bHasTouch;
    bool bHadTouch;
    int iState;

    /// <summary>
    /// Finger id of the held touch and its index in this frame's touch list; −1 means no finger is
    /// held.
    /// </summary>
    int iTouchFingerID;
    int iTouchIndex;

    // Use this for initialization
    void Start () {
        
        bGetInput = true;
        Receiver.bJoyIn = !bGetInput;
        SetMode();
        RectTransform rt = GetComponent<RectTransform>();
        // Touch positions are subtracted from this directly, so the rect's world position is
        // treated as screen pixels.
        vtStickRestPos = rt.position;

        Vector2 vtScl = Vector2.Scale(rt.rect.size, rt.lossyScale);
       
        // Built with the position as its centre and sized by rect size times lossy scale.
        rRect = new Rect(((Vector2)rt.position - vtScl * .5f), vtScl);
        fGridSideL = rt.rect.size.y * rt.lossyScale.y * .5f;
        imStick = transform.Find("Stick").GetComponent<Image>();
        // A holding vertical axis starts at −1, the bottom of its range.
        if (bVertStay) { fInV = -1f; }

        iTouchFingerID = -1;
        iTouchIndex = -1;
    }

    void SetMode()
    {
        int i;
        // Modes 1 to 4 choose the layout. Any other value, or any object name other than JoyL or
        // JoyR, leaves both channels at 0, which the switches send to channel 1.
        if (PlayerPrefs.HasKey("Mode")) { i = PlayerPrefs.GetInt("Mode"); }else { i = 2; }

        // In each mode the two sticks split the four channels between them; for example, mode 2
        // gives JoyL vertical 3 and horizontal 4, and JoyR vertical 2 and horizontal 1. Whichever
        // stick carries channel 3 vertically is the one whose vertical axis holds.
        if(name == "JoyL")
        {
            switch (i)
            {
                case 1:
                    iVertChannel = 2;
                    iHoriChannel = 4;
                    bVertStay = false;
                    break;
                case 2:
                    iVertChannel = 3;
                    iHoriChannel = 4;
                    bVertStay = true;
                    break;
                case 3:
                    iVertChannel = 2;
                    iHoriChannel = 1;
                    bVertStay = false;
                    break;
                case 4:
                    iVertChannel = 3;
                    iHoriChannel = 1;
                    bVertStay = true;
                    break;
            }
         
        }
        else if(name == "JoyR")
        {
            switch (i)
            {
                case 1:
                    iVertChannel = 3;
                    iHoriChannel = 1;
                    bVertStay = true;
                    break;
                case 2:
                    iVertChannel = 2;
                    iHoriChannel = 1;
                    bVertStay = false;
                    break;
                case 3:
                    iVertChannel = 3;
                    iHoriChannel = 4;
                    bVertStay = true;
                    break;
                case 4:
                    iVertChannel = 2;
                    iHoriChannel = 4;
                    bVertStay = false;
                    break;
            }

        }
    }


    // Update is called once per frame
    void Update () {
        if (bGetInput)
        {
            GetInput();
        }
        else
        {
            ShowInputs();
            imStick.transform.position = vtStickPos * fGridSideL + vtStickRestPos;
            
        }
    }

    

    void GetInput()
    {
        

        // While a finger is held, other touches inside the rect are ignored; any touch already
        // inside the rect can take control, not only one that just began.
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);

            //Check if it falls in rectangle
            int iFingerID = touch.fingerId;

            if (rRect.Contains(touch.position)&& !bHasTouch)
            {
                iTouchFingerID = iFingerID;
                bHasTouch = true;               
            }

            // The index is refreshed each frame because touch indices can shift between frames,
            // while fingerId stays fixed for a finger.
            if (touch.fingerId == iTouchFingerID && bHasTouch)
            {
                iTouchIndex = i;
                
            }

            // An Ended or Canceled touch releases the finger.
            if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && touch.fingerId == iTouchFingerID)
            {
                iTouchIndex = -1;
                iTouchFingerID = -1;
                bHasTouch = false;
            }
        }
        
        
        if(iTouchIndex >= 0)
        {
            Vector2 stickPos = Input.GetTouch(iTouchIndex).position - vtStickRestPos;

            // Example: with fGridSideL 100, a finger 150 px right and 50 px up gives H = 1
            // (clamped from 1.5) and V = 0.5.
            fInH = Mathf.Clamp(stickPos.x / fGridSideL, -1f, 1f);
            fInV = Mathf.Clamp(stickPos.y / fGridSideL, -1f, 1f);
        }
        else
        {
            // On release, horizontal recentres, and vertical recentres only when it does not hold.
            if (!bVertStay) { fInV = 0; }
            fInH = 0f;
        }

        vtStickPosTrgt = new Vector2(fInH, fInV);

        // A released knob glides back at most 0.5 per frame, so from full deflection it takes two
        // frames; a held knob follows the finger at once.
        if (iTouchIndex < 0)
        {
            vtStickPos = Vector2.MoveTowards(vtStickPos, vtStickPosTrgt, 0.5f);
        }
        else
        {
            vtStickPos = vtStickPosTrgt;
        }

        imStick.transform.position = vtStickPos*fGridSideL+vtStickRestPos;
        SetJoyInputs();
    }

    /// <summary>
    /// Reverses the sign flip on channels 2 and 4 so the knob shows what SetJoyInputs would have
    /// written.
    /// </summary>
    void ShowInputs()
    {
        switch (iHoriChannel)
        {
            case 1:
                fInH = Receiver.fInC1;
                break;
            case 2:
                fInH = -Receiver.fInC2;
                break;
            case 3:
                fInH = Receiver.fInC3;
                break;
            case 4:
                fInH = -Receiver.fInC4;
                break;
            default:
                fInH = Receiver.fInC1;
                break;
        }

        switch (iVertChannel)
        {
            case 1:
                fInV = Receiver.fInC1;
                break;
            case 2:
                fInV = -Receiver.fInC2;
                break;
            case 3:
                fInV = Receiver.fInC3;
                break;
            case 4:
                fInV = -Receiver.fInC4;
                break;
            default:
                fInV = Receiver.fInC1;
                break;
        }

        vtStickPos = new Vector2(fInH, fInV);
    }

    /// <summary>
    /// Channels 2 and 4 are stored negated, so pushing right or up on them gives negative values.
    /// Unknown channel numbers fall back to channel 1.
    /// </summary>
    void SetJoyInputs()
    {
        switch (iHoriChannel)
        {
            case 1:
                Receiver.fInC1 = fInH;
                break;
            case 2:
                Receiver.fInC2 = -fInH;
                break;
            case 3:
                Receiver.fInC3 = fInH;
                break;
            case 4:
                Receiver.fInC4 = -fInH;
                break;
            default:
                Receiver.fInC1 = fInH;
                break;
        }

        switch (iVertChannel)
        {
            case 1:
                Receiver.fInC1 = fInV;
                break;
            case 2:
                Receiver.fInC2 = -fInV;
                break;
            case 3:
                Receiver.fInC3 = fInV;
                break;
            case 4:
                Receiver.fInC4 = -fInV;
                break;
            default:
                Receiver.fInC1 = fInV;
                break;
        }
    }
}
