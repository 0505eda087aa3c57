/*
 * Flies a waypoint loop by feeding DroneControl each physics step. It sets the current target, a
 * blended yaw target and the target type, and moves two marker objects to the current and next
 * waypoints. Type 0 targets advance to the next waypoint once the drone is inside fTrgtRad; other
 * types hold position.
 */
using UnityEngine;
using UnityEngine.UI;

public class DroneNav : MonoBehaviour
{
    public Terrain terrain;
    public GameObject goMark;
    public GameObject goMarkN;

    private DroneControl dc;
    private MeshRenderer mrMark;

    private Color cMark;

    public Material m0;
    public Material m1;
    public Material m2;

    public Vector3 vtTargetPos;
    private Vector3 vtTargetPosNext;
    public int iTrgtType;
    private int iT;
    private int iTrgts;

    public Vector3[] vtTPoses = new Vector3[2];
    public float fTrgtRad;
    public float fYawRad;
    private float fYawPrcnt;
    private float fDist;

    public static float fTrnAlt;
    private bool bAtTrgt;
    
    // Start is called before the first frame update
    void Start()
    {
        // Index of the last waypoint; Start also reads vtTPoses[1], so at least two are needed.
        iTrgts = vtTPoses.Length - 1;
        dc = GetComponent<DroneControl>();
        goMark.transform.localScale = new Vector3(fTrgtRad * 2, fTrgtRad * 2, fTrgtRad * 2);
        mrMark = goMark.GetComponent<MeshRenderer>();
        vtTargetPos = vtTPoses[0];
        vtTargetPosNext = vtTPoses[1];
        iT = 1;
    }

    void FixedUpdate()
    {
        switch (iTrgtType)
        {
            case 2:
                mrMark.material = m2;
                fTrgtRad = 0.3f;
                break;
            case 1:
                mrMark.material = m1;
                fTrgtRad = 0.3f;
                break;
            case 0:
                mrMark.material = m0;
                fTrgtRad = 0.5f;
                break;
            default:
                Debug.LogError("iTrgtType = " + iTrgtType + " Out of Range.");
                break;
        }

        // Static so other code can read the terrain height under the drone without a reference.
        fTrnAlt = terrain.SampleHeight(transform.position);
        goMark.transform.localScale = new Vector3(fTrgtRad * 2, fTrgtRad * 2, fTrgtRad * 2);
        fDist = Vector3.Distance(vtTargetPos, transform.position);
        
        bAtTrgt = fDist < fTrgtRad;

        if (bAtTrgt && iTrgtType == 0)
        {
            vtTargetPos = vtTargetPosNext;

            // Post-increment wraps after the last index: with three poses, iT goes 1, 2, 0.
            if (iT++ >= iTrgts)
                iT = 0;

            vtTargetPosNext = vtTPoses[iT];
        }

        // The yaw blend runs from 1 when far off to 0 when close. For example, a distance of 4
        // with fYawRad 4 gives sqrt(4)/4 = 0.5.
        fYawPrcnt = Mathf.Clamp01(Mathf.Pow(fDist, 0.5f) / fYawRad);

        dc.vtPosTrgt = vtTargetPos;
        // Far from the target the drone faces it; closer in, the heading shifts toward the next
        // waypoint.
        dc.vtPosTrgtYaw = vtTargetPos * fYawPrcnt + vtTargetPosNext * (1 - fYawPrcnt);
        dc.iTrgtType = iTrgtType;
        goMark.transform.position = vtTargetPos;
        goMarkN.transform.position = vtTargetPosNext;
    }
}
