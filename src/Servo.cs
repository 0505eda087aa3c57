/*
 * Drives a HingeJoint like a hobby servo. Start sets the angle limits to ±fMaxRot around fTrim,
 * then switches the joint from motor to spring mode with fServoStrength as stiffness. Signal
 * stores a target angle, and FixedUpdate feeds it to the spring each step. The component destroys
 * itself if the joint is gone.
 */
using UnityEngine;

public class Servo : MonoBehaviour {
  HingeJoint hjJoint;
  JointMotor jmMot;
  JointSpring jsSpring;
  JointLimits jlLim;
  public float fServoStrength;
  public float fServoSpd;
  public float fMaxRot;
  public float fTrim;
  float fServoForce;
  float fAngleErr;
  float fAngle;
  float fTrgtAngle;
  public int iDir = 1;

  void Start() {
    hjJoint = GetComponent<HingeJoint>();
    hjJoint.useLimits = true;
    hjJoint.useMotor = true;
    jmMot = hjJoint.motor;
    jmMot.force = fServoStrength;
    jmMot.targetVelocity = 0;
    jlLim = hjJoint.limits;
    jlLim.max = fMaxRot + fTrim;
    jlLim.min = -fMaxRot + fTrim;
    hjJoint.limits = jlLim;
    hjJoint.motor = jmMot;
    hjJoint.useMotor = false;
    hjJoint.useSpring = true;
    jsSpring = hjJoint.spring;
    jsSpring.spring = fServoStrength;
    jsSpring.damper = 1;
    hjJoint.spring = jsSpring;
  }

  void FixedUpdate () {
    if (hjJoint != null) {
      fAngle = hjJoint.angle;
      jsSpring.targetPosition = fTrgtAngle;
      hjJoint.spring = jsSpring;
    }
    else {
      Destroy(this);
    }
  }

  public void Signal (float fTAngle) {
    // Input -1..1 maps to ±fMaxRot plus trim; for example, 0.5 with fMaxRot 30, iDir 1 and trim 2
    // gives 17°.
    fTrgtAngle = (fTAngle*fMaxRot*iDir) + fTrim;
  }
}
