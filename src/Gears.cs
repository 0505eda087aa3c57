/*
 * At startup, collects each child sphere collider's object and Rigidbody into an array, raising
 * each body's spin limit.
 */
using UnityEngine;
public class Gears : MonoBehaviour
{
    private AxleInfo[] axle;
    void Start ()
    {
        axle = new AxleInfo[gameObject.GetComponentsInChildren<SphereCollider>().Length];
        for(int i = 0; i < gameObject.GetComponentsInChildren<SphereCollider>().Length; i++)
        {
            axle[i].goWheel = gameObject.GetComponentsInChildren<SphereCollider>()[i].gameObject;
            axle[i].rbWheel = axle[i].goWheel.GetComponent<Rigidbody>();
          // Lifts Unity's default angular speed cap, so the wheel bodies can spin much faster.
          axle [i].rbWheel.maxAngularVelocity = 1000f;

        }
    }
    void Update ()
    {
    }
}
