/*
 * Checks how each flight model turns stick and switch inputs into servo targets, motor inputs and
 * forces: the aeroplane's control mixing, flaps, wing lift and motor; the quadcopter's stable and
 * sport modes; the autopilot drone's altitude hold, angle wrapping and waypoints; and the
 * paraglider's lines. Each test opens a model with Fly, sets sticks by touch or attitude and speed
 * by console, runs a few frames, then reads joints, MotorControl inputs or body forces.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>Jobs 21 to 26, the models' controls and forces, then the rules under them.</summary>
public class ModelTests : Game
{
    /// <summary>
    /// Spring target of the named hinge, which the aeroplane's servos set.
    /// </summary>
    static float Target(string sHinge) => Part<HingeJoint>(sHinge).spring.targetPosition;

    [Fact]
    public void ServoControlMixesTheSticksIntoTheServos()
    {
        Fly(0);
        Run("touch 1 1115 165");
        Run("touch 2 165 240");
        Frames(3);
        // Half deflection on each stick gives 12.5, half of the 25-degree limit, on the ailerons,
        // elevator, rudder and tail gear.
        Assert.Equal((12.5f, -12.5f, 12.5f), (Target("AileronL"), Target("AileronR"), Target("Elevator")));
        Assert.Equal((12.5f, 12.5f), (Target("Rudder"), Target("TailGear")));
        Press("InC5", true);
        Frames(3);
        // Switch 5 halves the aileron throw to 6.25 while the joint limits stay at plus and minus
        // 25.
        Assert.Equal((6.25f, -6.25f), (Target("AileronL"), Target("AileronR")));
        Assert.Equal((-25f, 25f), (Part<HingeJoint>("AileronL").limits.min, Part<HingeJoint>("AileronL").limits.max));
    }

    [Fact]
    public void FlapsEaseDownAndFlaperonsDroopBothAilerons()
    {
        Fly(0);
        Press("InC6", true);
        Frames(3);
        // Switch 6 droops both ailerons to 7.5 at once, while the flaps start small and ease down
        // to 25 over the next 600 frames.
        Assert.Equal(7.5f, Target("AileronL"), 4);
        Assert.Equal(7.5f, Target("AileronR"), 4);
        Assert.InRange(Target("FlapL"), 0.1f, 2f);
        Frames(600);
        Assert.Equal(25f, Target("FlapR"), 1);
    }

    [Theory]
    [InlineData(-10f, 1)]
    [InlineData(10f, -1)]
    public void WingsLiftWithTheAngleOfAttackAndDrag(float fPitch, int iSign)
    {
        Fly(0);
        Run(FormattableString.Invariant($"att {fPitch} 0 0"));
        Run("vel 0 0 10");
        Frames(3);
        Rigidbody rbWing = Part<Rigidbody>("WingL");
        // Nose down 10 degrees gives upward lift on the left wing and nose up gives downward,
        // while drag always pushes toward -z against the +z flight.
        Assert.Equal(iSign, Math.Sign(rbWing.force.y));
        Assert.True(rbWing.force.z < 0f);
    }

    [Fact]
    public void ZFaceTakesItsOwnLiftFactor()
    {
        Fly(0);
        AerodynamicController ac = Part<AerodynamicController>("WingL");
        ac.calcY = false;
        ac.calcZ = true;
        ac.fLiftFacY = ac.fDragFacY = 0f;
        ac.fLiftFacZ = 1f;
        // 10 m/s at 10 degrees off the x axis; a force with a part across this direction shows the
        // Z face's own lift factor acting, not drag alone.
        Vector3 vtVel = new Vector3(9.848f, 0, 1.736f);
        Run("vel 9.848 0 1.736");
        Frames(3);
        Assert.True(Vector3.Cross(Part<Rigidbody>("WingL").force, vtVel.normalized).magnitude > 0.3f);
    }

    [Fact]
    public void MotorSpinsUpWithThrottleAndPushes()
    {
        Fly(0);
        MotorControl mc = Part<MotorControl>("Prop");
        // 145 pixels above the left rest point is near-full throttle; after 60 frames the prop
        // spins past 30 per second and the blurred prop mesh replaces the solid one.
        Run("touch 2 240 385");
        Frames(60);
        Assert.True(mc.fIn > 0.9f && mc.fRpS > 30f);
        Assert.True(Body.force.z > 0f && Body.torque.z != 0f && MotorControl.vtAirThrustVel.z > 0f);
        Assert.True(Part<AudioSource>("Prop").volume > 0.2f && Part<AudioSource>("Prop").pitch > 0.3f);
        Assert.False(Part<MeshRenderer>("Prop").enabled);
        Assert.True(Part<MeshRenderer>("PropFX").enabled);
    }

    /// <summary>
    /// Columns are throttle on, sport mode, roll in degrees and which side rises. 350 is -10, so it
    /// is answered the other way; sport mode and zero throttle give no correction.
    /// </summary>
    [Theory]
    [InlineData(true, false, 10f, 1)]
    [InlineData(true, false, 350f, -1)]
    [InlineData(true, true, 10f, 0)]
    [InlineData(false, false, 10f, 0)]
    public void QuadcopterAnswersATiltOnTheLowSideInStableModeOnly(bool bThrottle, bool bSport, float fRoll, int iLeftHigher)
    {
        Fly(1);
        if (bThrottle) Run("touch 2 240 240");
        Press("InC7", bSport);
        Run(FormattableString.Invariant($"att 0 0 {fRoll}"));
        Frames(10);
        // Rounding to 4 decimals keeps float noise from turning a zero difference into a sign.
        Assert.Equal(iLeftHigher, Math.Sign(Math.Round(In("M1") + In("M2") - In("M0") - In("M3"), 4)));
        Assert.Equal(bThrottle, In("M0") > 0f);
    }

    [Fact]
    public void QuadcopterYawTargetWrapsAfterManyTurns()
    {
        float YawAfter(int iX, int iFrames)
        {
            // Lifting finger 2 clears the touch from an earlier call before the model is loaded
            // again.
            Run("lift 2");
            Fly(1);
            Run("touch 2 240 240");
            Frames(1);
            Run($"move 2 {iX} 240");
            Frames(iFrames);
            Run("move 2 240 240");
            Frames(3);
            return In("M1") + In("M3") - In("M0") - In("M2");
        }
        // A short turn right and a long turn left are expected to leave a yaw correction of the
        // same sign, which holds when the heading target wraps rather than grows without end.
        float fShort = YawAfter(390, 90);
        Assert.NotEqual(0f, fShort);
        Assert.Equal(Math.Sign(fShort), Math.Sign(YawAfter(90, 390)));
    }

    [Fact]
    public void QuadcopterSportModePassesTheSticksAsRates()
    {
        Fly(1);
        Run("touch 2 240 240");
        Run("touch 1 1115 240");
        Press("InC7", true);
        Frames(3);
        // With the throttle centred the motors sit at 0.5, and half right stick in sport mode
        // shifts them by 0.12 each way.
        Assert.Equal(0.5f - 0.12f, In("M0"), 4);
        Assert.Equal(0.5f + 0.12f, In("M1"), 4);
    }

    [Fact]
    public void AutopilotDroneHoldsItsAltitudeOrFliesToTheWaypoint()
    {
        Fly(2);
        Run("touch 2 240 240");
        Run("pos 0 1 0");
        Frames(5);
        // At 1 m the drone climbs with equal front motors; at 5 m MA is 0; with AP on at 3 m the
        // MA and MB pair outruns MC and MD, pitching it.
        float fClimb = In("MA");
        Assert.True(fClimb > 0.4f && fClimb == In("MC"));
        Run("pos 0 5 0");
        Frames(5);
        Assert.Equal(0f, In("MA"));
        Press("AP", true);
        Run("pos 0 3 0");
        Frames(5);
        Assert.True(In("MA") + In("MB") > In("MC") + In("MD"));
        Assert.True(Body.torque.x > 0f);
    }

    [Fact]
    public void AutopilotDroneWrapsItsAngles()
    {
        float Response(float fRoll)
        {
            Fly(2);
            Run("touch 2 240 240");
            Run(FormattableString.Invariant($"att 0 0 {fRoll}"));
            Frames(10);
            return In("MA") + In("MD") - In("MB") - In("MC");
        }
        // Rolls of 10 and 350 degrees are 20 degrees apart the short way, so the responses must
        // have opposite signs.
        Assert.Equal(-Math.Sign(Response(10f)), Math.Sign(Response(350f)));
    }

    /// <summary>
    /// Columns are the target type, the passes made and the expected target index: type 0 moves on
    /// each pass and wraps to index 0 after three, while types 1 and 2 hold at index 0.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 1)]
    [InlineData(0, 3, 0)]
    [InlineData(1, 1, 0)]
    [InlineData(2, 1, 0)]
    public void WaypointsAdvanceWhenPassedAndHoldOtherwise(int iType, int iPasses, int iExpected)
    {
        Fly(2);
        DroneNav dn = Part<DroneNav>("Fuselage");
        dn.iTrgtType = iType;
        for (int i = 0; i < iPasses; i++)
        {
            Body.transform.position = dn.vtTargetPos;
            Frames(3);
        }
        Assert.Equal(dn.vtTPoses[iExpected], dn.vtTargetPos);
    }

    [Fact]
    public void ParagliderSteersAndBrakesThroughItsLines()
    {
        Fly(3);
        Run("touch 1 1115 165");
        Frames(2);
        Assert.Equal(95f, Part<SpringJoint>("LineL").spring, 3);
        Assert.Equal(110f, Part<SpringJoint>("LineC").spring, 3);
        Assert.Equal(125f, Part<SpringJoint>("LineR").spring, 3);
    }
}
