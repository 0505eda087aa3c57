/*
 * Checks the flight scene through the Game helpers: most tests open a flight with Fly or Open,
 * move the model or the sticks with console commands such as pos, vel, spin, att, touch and break,
 * advance a set number of frames, then read saved keys, on-screen texts, the camera, the
 * receiver's channels or joint settings. Coins, damage charges, pause and slow motion, switches,
 * camera views, touch and transmitter sticks, wind, smoke and wheel limits each have their own
 * tests. Many expected numbers hold only after the exact frame counts used, so changing a wait can
 * change what a test sees.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 12 to 20 and 27 to 29 of the flight scene, then the rules under them.</summary>
public class FlightTests : Game
{
    /// <summary>
    /// Read by the test that expects a reset to reload Flight and a trip to the menu to load
    /// MainMenu.
    /// </summary>
    static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    [Fact]
    public void FlightSpawnsTheSavedModelWithTheTutorialOnTheFirstGameOnly()
    {
        // Saved coins are expected on the money text at once, so this value must be set before the
        // scene opens.
        PlayerPrefs.SetInt("Money", 42);
        // bFirstGame true leaves firstGame unset, so this flight shows the control tutorial and
        // holds time at 0.
        Open(1, 0, true);
        Assert.Equal("Trainer", Body.GetComponentInParent<ModelSettings>().modelName);
        Assert.True(On("ControlTut") && !On("AcroBtn"));
        Assert.Equal("42", Text("Money_Txt"));
        Assert.Equal(0f, Time.timeScale);
        // The second open also leaves firstGame unset, yet no tutorial is expected, so the first
        // flight must have marked it as seen; model 1 brings the AcroBtn instead.
        Open(1, 1, true);
        Assert.Equal("Quad", Body.GetComponentInParent<ModelSettings>().modelName);
        Assert.True(On("AcroBtn") && !On("ControlTut"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void FlightTakesAModelAlreadyInTheScene()
    {
        // Load without a frame, so the copied model is already in the scene when the first frame
        // runs.
        EngineHost.Load(1);
        GameObject go = UnityEngine.Object.Instantiate(Find<Models>().model[3].gameObject);
        Frames(1);
        // A single live ModelSettings afterwards means the saved model was not spawned next to the
        // existing one.
        Assert.Same(go.transform.Find("Fuselage").GetComponent<Rigidbody>(), GameMan.rbActive);
        Assert.Single(EngineHost.Live<ModelSettings>());
    }

    [Fact]
    public void CoinsAccrueWhileAboveMinHeight()
    {
        // At 3 m and 10 m/s the flight is expected to earn exactly one coin in 180 frames, with
        // the gain bar between 1% and 10% toward the next coin.
        Fly(0);
        Run("pos 0 3 0");
        Run("vel 0 0 10");
        Frames(180);
        Assert.Equal("1", Text("Money_Txt"));
        Assert.InRange(Find<GameMan>().imMGain.fillAmount, 0.01f, 0.1f);
    }

    /// <summary>
    /// Columns are the model index, height, forward speed, yaw spin, bank in degrees and the
    /// expected per-frame gain on the bar, compared to 4 decimals. For example, on model 0 at 3 m a
    /// speed of 10 m/s gives 0.005833, and a spin of 7 raises it to 0.023333.
    /// </summary>
    [Theory]
    [InlineData(0, 1f, 10f, 0f, 0f, 0f)]
    [InlineData(0, 3f, 10f, 0f, 0f, 0.005833f)]
    [InlineData(0, 12f, 10f, 0f, 0f, 0.000833f)]
    [InlineData(0, 3f, 0f, 0f, 0f, 0.239167f)]
    [InlineData(1, 3f, 0f, 0f, 0f, 0.005833f)]
    [InlineData(3, 3f, 0f, 0f, 0f, 0.005833f)]
    [InlineData(4, 3f, 0f, 0f, 0f, 0.005833f)]
    [InlineData(0, 3f, 10f, 7f, 0f, 0.023333f)]
    [InlineData(0, 3f, 10f, 0f, 90f, 0.007251f)]
    public void CoinRateFollowsHeightSpeedSpinAndBank(int iModel, float fHeight, float fSpeed, float fSpin, float fBank, float fGain)
    {
        Fly(iModel);
        // Setting the wind to 0 and clearing the current gust keeps wind from adding airspeed to
        // the rate.
        Press("ChangeSpd", 0);
        Wind.fWindSpdCurr = 0f;
        Run(FormattableString.Invariant($"pos 0 {fHeight} 0"));
        Run(FormattableString.Invariant($"vel 0 0 {fSpeed}"));
        Run(FormattableString.Invariant($"spin 0 {fSpin} 0"));
        Run(FormattableString.Invariant($"att 0 0 {fBank}"));
        Frames(1);
        // One frame at the set state is enough, since the bar's fill is the gain for that frame.
        Assert.Equal(fGain, Find<GameMan>().imMGain.fillAmount, 4);
    }

    [Fact]
    public void AtMostOneCoinAFrame()
    {
        Fly(0);
        // Slow motion 40 and a height of 1.1 m still give exactly 10 coins in 10 frames, so the
        // gain per frame is capped at one coin.
        Press("SlowMotion", 40);
        Run("pos 0 1.1 0");
        Frames(10);
        Assert.Equal("10", Text("Money_Txt"));
    }

    [Fact]
    public void LeavingChargesForBrokenJointsNeverBelowZero()
    {
        PlayerPrefs.SetInt("Money", 50);
        Fly(0);
        Run("break AileronL");
        Run("break Elevator");
        Press("ResetScene");
        Frames(2);
        // Two broken joints take 50 down to 30, 10 coins each; the reset keeps the flight scene
        // and shows the new total.
        Assert.Equal(30, PlayerPrefs.GetInt("Money"));
        Assert.Equal("Flight", Scene);
        Assert.Equal("30", Text("Money_Txt"));
        // Four more breaks would cost 40 from 30, but leaving for the menu is expected to stop at
        // 0, not go below.
        for (int i = 0; i < 4; i++) Run("break");
        Press("ToMenu");
        Frames(1);
        Assert.Equal(0, PlayerPrefs.GetInt("Money"));
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void PauseSavesAndStopsTimeThenResumesAtTheSlowMotionScale()
    {
        Fly(0);
        // Slow motion 2 is expected to resume at a time scale of 0.5; pausing sets both time and
        // volume to 0 and saves the money key.
        Press("SlowMotion", 2);
        Press("PauseMenu");
        Assert.True(On("PauseMenu") && PlayerPrefs.HasKey("Money"));
        Assert.Equal((0f, 0f), (Time.timeScale, AudioListener.volume));
        Press("PauseMenu");
        Assert.Equal((0.5f, 1f), (Time.timeScale, AudioListener.volume));
        // Opening and closing the tutorial restores a scale of 1, not the earlier 0.5.
        Press("OCControlTut");
        Assert.True(On("ControlTut"));
        Assert.Equal(0f, Time.timeScale);
        Press("OCControlTut");
        Assert.Equal(1f, Time.timeScale);
        // Trim of 5 moves the elevator's spring target to 5 while its limit stays at 25.
        Press("Trim", 5);
        Frames(3);
        Assert.Equal(5f, Part<HingeJoint>("Elevator").spring.targetPosition);
        Assert.Equal(25f, Part<HingeJoint>("Elevator").limits.max);
    }

    [Fact]
    public void SwitchesSetTheirChannels()
    {
        Fly(0);
        // On the fifth, seventh and eighth channels a switch reads 1, on the sixth it reads 2;
        // each returns to 0 when off.
        foreach (string s in new[] { "InC5", "InC6", "InC7", "InC8" }) Press(s, true);
        Assert.Equal((1, 2, 1, 1), (Receiver.iInC5, Receiver.iInC6, Receiver.iInC7, Receiver.iInC8));
        foreach (string s in new[] { "InC5", "InC6", "InC7", "InC8" }) Press(s, false);
        Assert.Equal((0, 0, 0, 0), (Receiver.iInC5, Receiver.iInC6, Receiver.iInC7, Receiver.iInC8));
    }

    [Fact]
    public void CameraViewsCycleAndAreSaved()
    {
        Fly(0);
        Run("pos 0 3 10");
        Frames(2);
        Camera cam = Find<Camera>();
        // Distance from the fixed ground-view camera at (0, 1.75, -8) to the model; the view's
        // field of view is expected as 27 minus 0.3 per metre.
        float fDist = Vector3.Distance(new Vector3(0, 1.75f, -8), Body.transform.position);
        Assert.Equal(new Vector3(0, 1.75f, -8), cam.transform.position);
        Assert.Equal(27f - fDist * 0.3f, cam.fieldOfView, 3);
        Assert.True(Vector3.Angle(cam.transform.forward, Body.transform.position - cam.transform.position) < 0.1f);
        // The first press saves view 2, an onboard camera at (0, 0.2, 0.3) in the model's frame;
        // the second gives a fixed 50 degrees; the third returns to view 1.
        Press("ChangeCam");
        Frames(1);
        Assert.Equal(2, PlayerPrefs.GetInt("Cam"));
        Assert.Equal(Body.transform.TransformPoint(new Vector3(0, 0.2f, 0.3f)), cam.transform.position);
        Press("ChangeCam");
        Frames(2);
        Assert.Equal(50f, cam.fieldOfView);
        Press("ChangeCam");
        // The ground view's base angle becomes 40 instead of 27, so the same distance now gives 40
        // minus 0.3 per metre.
        Press("ChangeFOV", 40);
        Frames(2);
        Assert.Equal(1, PlayerPrefs.GetInt("Cam"));
        Assert.Equal(40f - fDist * 0.3f, cam.fieldOfView, 3);
    }

    [Theory]
    [InlineData(10f, -4f, 10f)]
    [InlineData(0.4f, 0f, 6f)]
    public void FollowViewUsesTheFacingBelowHalfAMetreASecond(float fSpeed, float fX, float fZ)
    {
        // View 0 sits 4 m behind and 1.2 m above the model: at 10 m/s along x the camera is at x
        // -4, while at 0.4 m/s the facing along +z is used, putting it at z 6.
        PlayerPrefs.SetInt("Cam", 0);
        Fly(0);
        Run("pos 0 3 10");
        Run(FormattableString.Invariant($"vel {fSpeed} 0 0"));
        Frames(1);
        Assert.Equal(new Vector3(fX, 4.2f, fZ), Find<Camera>().transform.position);
    }

    [Theory]
    [InlineData(100f, 10f, 60f)]
    [InlineData(27f, 300f, 2f)]
    public void GroundViewZoomStaysWithin2And60Degrees(float fFov, float fZ, float fExpected)
    {
        Fly(0);
        Press("ChangeFOV", fFov);
        Run(FormattableString.Invariant($"pos 0 3 {fZ}"));
        Frames(2);
        Assert.Equal(fExpected, Find<Camera>().fieldOfView);
    }

    [Fact]
    public void TouchSticksDriveTheirChannelsAndGlideBack()
    {
        Fly(0);
        // A touch in the middle of the screen moves no stick; throttle channel 3 rests at -1.
        Run("touch 3 640 360");
        Frames(1);
        Assert.Equal(new[] { 0f, 0f, -1f, 0f }, Channels);
        // Each touch is 75 pixels from a stick's rest point, so it reads as half deflection: the
        // right stick rests at (1040, 240) and gives 0.5 and -0.5, the left at (240, 240) gives
        // 0.5 throttle.
        Run("touch 1 1115 315");
        Run("touch 2 240 315");
        Frames(1);
        Assert.Equal(new[] { 0.5f, -0.5f, 0.5f, 0f }, Channels);
        Transform trStick = Obj("JoyR").transform.Find("Stick");
        Assert.Equal(new Vector3(1115, 315, 0), trStick.position);
        // On lift the right stick's channels return to 0 while the throttle keeps 0.5; the knob
        // takes one more frame to glide home.
        Run("lift 1");
        Run("lift 2");
        Frames(1);
        Assert.Equal(new[] { 0f, 0f, 0.5f, 0f }, Channels);
        Assert.NotEqual(new Vector3(1040, 240, 0), trStick.position);
        Frames(1);
        Assert.Equal(new Vector3(1040, 240, 0), trStick.position);
        Run("touch 1 1115 315");
        Frames(1);
        // A cancelled touch also releases the stick, and a new finger id can take it: 965 is 75
        // pixels left of 1040, so channel 1 reads -0.5.
        Run("lift 1 cancel");
        Frames(2);
        Assert.Equal(0f, Channels[0]);
        Run("touch 4 965 315");
        Frames(1);
        Assert.Equal(-0.5f, Channels[0]);
    }

    [Theory]
    [InlineData(1, 0.8f, -0.8f, 0.5f, -0.5f)]
    [InlineData(2, 0.8f, -0.5f, 0.8f, -0.5f)]
    [InlineData(3, 0.5f, -0.8f, 0.5f, -0.8f)]
    [InlineData(4, 0.5f, -0.5f, 0.8f, -0.8f)]
    public void StickModesPickTheChannels(int iMode, float fC1, float fC2, float fC3, float fC4)
    {
        // Offsets of 75 and 120 pixels read as 0.5 and 0.8, so 150 pixels is full deflection; each
        // mode decides which stick axis feeds which of the four channels.
        PlayerPrefs.SetInt("Mode", iMode);
        Fly(0);
        Run("touch 1 315 360");
        Run("touch 2 1160 315");
        Frames(1);
        Assert.Equal(new[] { fC1, fC2, fC3, fC4 }, Channels);
    }

    [Fact]
    public void TransmitterSticksFollowTheAxes()
    {
        Fly(0);
        Run("axis Throttle 1");
        Run("axis Roll 1");
        Frames(1);
        // Full throttle or roll tilts a stick 30 degrees, which the Euler angles report as 330;
        // half yaw gives 15.
        Assert.Equal(330f, Obj("Stick_L").transform.localEulerAngles.x, 2);
        Assert.Equal(330f, Obj("Stick_R").transform.localEulerAngles.z, 2);
        Run("axis Throttle 0");
        Run("axis Yaw 0.5");
        Frames(1);
        Assert.Equal(new Vector3(0, 0, 15), Obj("Stick_L").transform.localEulerAngles);
    }

    [Fact]
    public void InfoShowsSpeedAndHeight()
    {
        Fly(0);
        Run("pos 0 3 0");
        Run("vel 0 0 10");
        Frames(1);
        // 10 m/s is shown as 36.0, speed times 3.6, above the height 3.0.
        Assert.Equal("36.0\n3.0", Text("Info_Txt"));
    }

    [Fact]
    public void GliderStartsInSlopeWindAndTheWindCanBeChanged()
    {
        // The glider opens with 10 knots of wind; over flat ground at the origin it blows toward
        // -z with no vertical part.
        Fly(3);
        Wind wind = Find<Wind>();
        Assert.Equal("Wind Spd: 10.0 Knots", Text("WindSpd_Txt"));
        Assert.Equal(180f, Obj("WindNeedle").transform.eulerAngles.z, 2);
        Vector3 vtFlat = wind.GetWind(Vector3.zero);
        Assert.True(vtFlat.z < -5f && vtFlat.y == 0f);
        Press("ChangeDir", -90);
        Press("ChangeSpd", 5);
        // Only 9.7 knots is expected right after setting 5, so the shown speed moves toward a new
        // setting rather than jumping.
        Assert.Equal("Wind Spd: 9.7 Knots", Text("WindSpd_Txt"));
        // After turning the wind by -90 degrees, a point on the slope at (30, 5, 0) gets wind
        // along +x with an upward part.
        Vector3 vtSlope = wind.GetWind(new Vector3(30, 5, 0));
        Assert.True(vtSlope.x > 0f && vtSlope.y > 0f);
        Fly(0);
        Assert.Equal("Wind Spd: 0.0 Knots", Text("WindSpd_Txt"));
    }

    [Fact]
    public void WindGustsRoundTheSetSpeedAndStopsAtTheMinimum()
    {
        Fly(0);
        Press("ChangeSpd", 5);
        // 300 frames let the wind settle; for the next 1500 frames gusts stay between 4.4 and 6
        // knots around the set 5.
        Frames(300);
        for (int i = 0; i < 1500; i++)
        {
            Frames(1);
            Assert.InRange(Wind.fWindSpdCurr, 4.4f, 6f);
        }
        // A setting of 0.01 knots is below the minimum, so the wind vector is expected to be
        // exactly zero.
        Press("ChangeSpd", 0.01);
        Assert.Equal(Vector3.zero, Find<Wind>().GetWind(Vector3.zero));
    }

    [Fact]
    public void SmokeFollowsChannel8AndSpeedsUpWithThrust()
    {
        Fly(0);
        ParticleSystem psModel = Body.GetComponentInChildren<ParticleSystem>();
        ParticleSystem psReceiver = Find<Receiver>().GetComponentInChildren<ParticleSystem>();
        Press("InC8", true);
        Frames(1);
        Assert.True(psModel.isEmitting && psReceiver.isEmitting);
        Assert.Equal(1.5f, psModel.main.startSpeed, 2);
        // Touching 145 pixels above the left rest point gives near-full throttle, which must raise
        // the smoke's start speed above the idle 1.5.
        Run("touch 2 240 385");
        Frames(30);
        Assert.True(psModel.main.startSpeed > 1.5f);
        Press("InC8", false);
        Frames(1);
        Assert.False(psModel.isEmitting || psReceiver.isEmitting);
    }

    [Fact]
    public void WheelsMaySpinUpTo1000RadiansASecond()
    {
        Fly(0);
        // Each wheel and the tail gear must allow 1000 radians per second, the limit the test name
        // refers to.
        foreach (string s in new[] { "WheelL", "WheelR", "TailGear" }) Assert.Equal(1000f, Part<Rigidbody>(s).maxAngularVelocity);
    }
}
