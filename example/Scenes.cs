// The host's part of the game, in place of the engine's scene and prefab files: the main menu
// (scene 0), the flight scene (scene 1) and the model prefabs, built in code of blank
// placeholder parts (mesh bounds only) with the values an inspector would give them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Each scene is built in code when the host loads it: Register hands the two builder methods to
/// EngineHost, and each builder creates its objects and fills the scripts' public fields directly.
/// The small helpers at the end (Go, Part, Panel, Text, Image, Slider, Tracker) do the repeated
/// creation. Model, Aero, Surface, Servo, Motor, Lifter and Line assemble the five model prefabs,
/// which both scenes rebuild through BuildModels. Shell later finds several of these objects by
/// name or tag, so names such as Fuselage, Stick_L and Stick_R must not change.
/// </summary>
public static class Scenes
{
    /// <summary>The panels and buttons that the scripts toggle, shown on or off.</summary>
    public static readonly List<GameObject> goToggled = new List<GameObject>();

    /// <summary>
    /// Keys are pairs of input and value: lift rises from 0 at 0 to 1.2 at 0.15, then falls to 0.6
    /// at 0.3 and to 0 at 1. The linear Evaluate gives 0.6 at 0.075. These instances are shared by
    /// every aerodynamic part in both scenes, so changing one curve changes them all.
    /// </summary>
    static readonly AnimationCurve acWingLift = Curve(0, 0, 0.15f, 1.2f, 0.3f, 0.6f, 1, 0);
    /// <summary>
    /// With only two keys, drag grows linearly from 0.02 at 0 to 1.2 at 1. At 0.5 that is 0.02 +
    /// 1.18 × 0.5 = 0.61, and any input past 1 stays at 1.2.
    /// </summary>
    static readonly AnimationCurve acWingDrag = Curve(0, 0.02f, 1, 1.2f);
    /// <summary>
    /// The curve is point-symmetric about zero: -1→0, -0.2→-1, 0→0, 0.2→1, 1→0. So 0.1 gives 0.5
    /// and -0.1 gives -0.5. Every motor shares this curve.
    /// </summary>
    static readonly AnimationCurve acPropLift = Curve(-1, 0, -0.2f, -1, 0, 0, 0.2f, 1, 1, 0);

    public static void Register()
    {
        // Kept in this order so MainMenu stays scene 0, the one Program loads first, and Flight
        // stays scene 1.
        EngineHost.AddScene("MainMenu", MainMenu);
        EngineHost.AddScene("Flight", Flight);
    }

    static void MainMenu()
    {
        // goToggled is static and outlives a scene, so each builder empties it before adding its
        // own panels. Without this, Shell's screen would keep listing the previous scene's
        // entries.
        goToggled.Clear();
        Terrain terrain = Go("Terrain").AddComponent<Terrain>();
        Models models = Go("Models").AddComponent<Models>();
        // Each scene builds its own model set against its own terrain object, because Drone keeps
        // that terrain for its navigation.
        models.model = BuildModels(terrain);
        // With no parent, localPosition is the world position: the menu camera sits 3 m back from
        // the origin and 0.5 m up.
        Go("Main Camera", null, new Vector3(0, 0.5f, -3), typeof(Camera), typeof(MenuCam));
        Go("Receiver", null, default, typeof(Receiver));
        Go("Menu").tag = "Menu";

        GameObject goTracker = Go("GameTracker");
        Tracker(goTracker, "MoneyGain", "iMoneyGain", goTracker.AddComponent<GameTracker>());

        Transform trUI = Go("Canvas").transform;
        // This money text sits directly on the canvas. The same instance is handed to MenuManager
        // as tMoney further down, so the menu has a single money readout.
        Text tMoney = Text("Money_Txt", trUI);
        Text("Info_Txt", trUI);
        GameObject goMain = Panel("Main", trUI, true);
        GameObject goSelect = Panel("SelectModel", trUI, false);
        Text("Version_Txt", goMain.transform).gameObject.AddComponent<Version>();

        StoreManager sm = Go("StoreManager").AddComponent<StoreManager>();
        sm.goStore = Panel("Store", trUI, false);
        // Each object's name doubles as its product id. Shell's buy command looks a button up by
        // productId, so these ids must match the ones listed in Shell.Help.
        foreach (string sId in new[] { "cash_250", "cash_500", "cash_1000", "cash_10000" })
        {
            IAPButton btn = Go(sId, sm.goStore.transform).AddComponent<IAPButton>();
            btn.productId = sId;
            // The method group binds to this one StoreManager, so all four buttons report failures
            // to the same instance.
            btn.onPurchaseFailed = sm.OnPurchaseFailed;
        }
        sm.goNoCoins = Panel("NoCoins", trUI, false);
        sm.goCongrats = Panel("Congrats", trUI, false);
        sm.tCongratsTxt = Text("Congrats_Txt", sm.goCongrats.transform);
        sm.goPFailed = Panel("PurchaseFailed", trUI, false);
        sm.tFailedTxt = Text("Failed_Txt", sm.goPFailed.transform);

        GameObject goMenuMan = Go("MenuManager");
        MenuManager mm = goMenuMan.AddComponent<MenuManager>();
        // Both trackers sit on the MenuManager's object with the MenuManager as their source. Only
        // the PlaneUsed tracker is kept in a field.
        Tracker(goMenuMan, "BuyPlane", "iModel", mm);
        mm.aetPlaneUsed = Tracker(goMenuMan, "PlaneUsed", "sCurrPlaneName", mm);
        mm.mod = models;
        mm.fRewardWaitTime = 2f;
        mm.iPromoModelNo = 2;
        mm.goDisclamer = Panel("Disclaimer", trUI, false);
        mm.goDisclamer.AddComponent<DestroyPanel>();
        mm.goMoneyTut = Panel("MoneyTut", trUI, false);
        // MenuManager gets the very store panel that StoreManager holds, not a second one, so both
        // scripts toggle one object.
        mm.goStore = sm.goStore;
        mm.goSelectModel = goSelect;
        mm.settings = Panel("SettingsPanel", trUI, false);
        // Buy and Fly hang under SelectModel and start off. Their own flag stays false when
        // SelectModel opens, and Shell reports activeSelf, so they show as off until a script
        // turns them on.
        mm.buyBtn = Panel("Buy", goSelect.transform, false);
        mm.flyBtn = Panel("Fly", goSelect.transform, false);
        // Image goes through Panel, so each image is also recorded in goToggled with its starting
        // state.
        mm.imLock = Image("Lock", goSelect.transform, false);
        mm.imPromo = Image("Promo", goSelect.transform, false);
        mm.imAdLoad = Image("AdLoad", goMain.transform, false);
        // RewardAd is the only image under Main that starts on.
        mm.imRAd = Image("RewardAd", goMain.transform, true);
        mm.tModelName = Text("ModelName_Txt", goSelect.transform);
        mm.tModelSpecs = Text("ModelSpecs_Txt", goSelect.transform);
        mm.tModelDesc = Text("ModelDesc_Txt", goSelect.transform);
        mm.tRewardTime = Text("RewardTime_Txt", goMain.transform);
        mm.tMoney = tMoney;

        Social social = Go("Social").AddComponent<Social>();
        social.goAskRate = Panel("AskRate", trUI, false);
        social.goAskLike = Panel("AskLike", trUI, false);
        social.playStoreLink = "market://details?id=com.example.rcflight";
        social.playStoreLinkWeb = "https://example.com/store/rcflight";
        social.fbPage = "fb://page/example";
        social.fbPageWEB = "https://example.com/social/rcflight";
        social.gPlusPage = "https://example.com/plus/rcflight";

        Settings settings = Go("Settings").AddComponent<Settings>();
        Transform trSettings = mm.settings.transform;
        // The three settings pages are children of SettingsPanel, which starts off. Of the three,
        // only General starts on.
        settings.gnrl = Panel("General", trSettings, true);
        settings.cntrl = Panel("Controls", trSettings, false);
        settings.dsply = Panel("Display", trSettings, false);
        settings.terrain = new[] { terrain };
        settings.resScale = new[] { 0.5f, 0.75f, 1f, 1f, 1f, 1f };
        // A slider calls its handler only when its value actually changes, because the setter
        // returns early on an equal value. Setting a slider to its current value runs nothing.
        settings.slSolverIter = Slider("SolverIter", trSettings, settings.ChangeSolverIterations);
        settings.slMode = Slider("Mode", trSettings, settings.ChangeMode);
        settings.slDetailDense = Slider("DetailDensity", trSettings, settings.DetailDensity);
        settings.slVeiwDist = Slider("ViewDist", trSettings, settings.VeiwDist);
        settings.slQuality = Slider("Quality", trSettings, settings.ChangeQuality);
        // The volume slider is wired to its handler but kept in no field, so it is reached only
        // through the listener.
        Slider("Volume", trSettings, settings.Volume);
        settings.tSolverIter = Text("SolverIter_Txt", trSettings);
        settings.tMode = Text("Mode_Txt", trSettings);
        settings.tDetailDens = Text("DetailDensity_Txt", trSettings);
        settings.tVeiwDist = Text("ViewDist_Txt", trSettings);
        settings.tQuality = Text("Quality_Txt", trSettings);
    }

    static void Flight()
    {
        goToggled.Clear();
        // SampleHeight passes coordinates relative to this object's position. At x = 30 the slope
        // gives (30 - 20) × 0.5 = 5; at or west of x = 20 it gives 0.
        Terrain terrain = Go("Terrain").AddComponent<Terrain>();
        // A slope rises east of x = 20, so that the wind along it can be seen.
        terrain.height = (fX, fZ) => fX > 20f ? (fX - 20f) * 0.5f : 0f;
        Models models = Go("Models").AddComponent<Models>();
        models.model = BuildModels(terrain);

        Transform trUI = Go("Canvas").transform;
        // GameUI starts on and holds the flight HUD: texts, buttons, the wind needle, the wind
        // slider and both touch sticks.
        GameObject goGameUI = Panel("GameUI", trUI, true);
        Text("Money_Txt", goGameUI.transform);
        Text("Info_Txt", goGameUI.transform);
        // GameMan comes first, so that its Start sets the flown model before Wind reads it.
        GameMan gm = Go("GameMan").AddComponent<GameMan>();
        gm.mod = models;
        gm.terrain = terrain;
        gm.gameUI = goGameUI;
        gm.goAcroBtn = Panel("AcroBtn", goGameUI.transform, false);
        gm.goControlTut = Panel("ControlTut", trUI, false);
        gm.pauseMenu = Panel("PauseMenu", trUI, false);
        gm.imMGain = Image("MoneyGain", goGameUI.transform, true);

        GameObject goWind = Go("Wind");
        goWind.tag = "Wind";
        Wind wind = goWind.AddComponent<Wind>();
        wind.terrain = terrain;
        wind.fGliderNo = new[] { 3f };
        wind.fGustMag = 1f;
        wind.fGustFreq = 0.1f;
        wind.fSlopeResolution = 2f;
        wind.goNeedle = Go("WindNeedle", goGameUI.transform);
        wind.tWindSpd = Text("WindSpd_Txt", goGameUI.transform);
        // The wind-speed slider is both stored on Wind and wired to its ChangeSpd handler.
        wind.sWindSpd = Slider("WindSpd", goGameUI.transform, wind.ChangeSpd);

        // CamControl is added after creation so its fields can be filled. The camera sits 8 m
        // behind the origin and 1.75 m up.
        CamControl cc = Go("Main Camera", null, new Vector3(0, 1.75f, -8), typeof(Camera)).AddComponent<CamControl>();
        cc.models = models;
        cc.fCamFollowHeight = 0.3f;
        cc.fZoomFac = 0.3f;
        // This Smoke is a child of Receiver. Shell prints each particle system under its parent's
        // name, so this one shows as smoke Receiver, apart from the trainer's smoke under
        // Fuselage.
        Go("Smoke", Go("Receiver", null, default, typeof(Receiver)).transform, default, typeof(ParticleSystem));
        // Shell.Screen finds the two sticks with transform.Find by the names Stick_L and Stick_R,
        // so renaming them breaks that report.
        Transform trTx = Go("Transmitter").transform;
        trTx.gameObject.AddComponent<Transmitter>().fStickAnglLim = 30f;
        Go("Stick_L", trTx, new Vector3(-0.1f, 0, 0));
        Go("Stick_R", trTx, new Vector3(0.1f, 0, 0));
        // On the 1280 × 720 screen given in Shell.Help, the two touch sticks are mirrored: one 240
        // px from the left edge, the other at 1280 - 240 = 1040 px, both 240 px up.
        Joystick("JoyL", goGameUI.transform, new Vector3(240, 240, 0));
        Joystick("JoyR", goGameUI.transform, new Vector3(1040, 240, 0));
        Panel("FlapTgl", goGameUI.transform, true).tag = "FlapTgl";
    }

    /// <summary>The models in menu order; the index is ActvObj.</summary>
    static ModelSettings[] BuildModels(Terrain terrain) => new[] { Plane(), Quadcopter(), Drone(terrain), Paraglider(), Helicopter() };

    static ModelSettings Plane()
    {
        // The trainer has iD 0, so Model leaves it as the only unlocked model, at price 0.
        var (ms, goBody) = Model("Trainer", 0, ModelSettings.ModelType.Plane, 0, "1.2 m span | electric", "A forgiving high-wing trainer.", 40f, 0.3f);
        // Aero sets fDragFacZ to 0.1. The next lines turn on Z and override that value for the
        // fuselage, so they must stay after the call.
        AerodynamicController ac = Aero(goBody, true, true);
        ac.calcZ = true;
        ac.fLiftFacZ = 0.2f;
        ac.fDragFacZ = 0.3f;
        ServoControl sc = goBody.AddComponent<ServoControl>();
        sc.fSens_Flaperons = 0.3f;
        goBody.AddComponent<Gears>();
        // The smoke sits 0.5 m behind the fuselage centre, at the tail end of its 1 m long bounds.
        goBody.AddComponent<ModelAccessories>().psSmoke = Go("Smoke", goBody.transform, new Vector3(0, 0, -0.5f), typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // At z = 0.55 the propeller is 0.05 m ahead of the fuselage's front face, which the 1 m
        // bounds place at 0.5.
        Motor("Prop", goBody, new Vector3(0, 0, 0.55f), Quaternion.identity, 1);
        // The wings get aerodynamics on their Y face only.
        Aero(Part("WingL", goBody.transform, new Vector3(-0.35f, 0.1f, 0.05f), new Vector3(0.6f, 0.02f, 0.2f)), false, true);
        Aero(Part("WingR", goBody.transform, new Vector3(0.35f, 0.1f, 0.05f), new Vector3(0.6f, 0.02f, 0.2f)), false, true);
        Vector3 vtFlap = new Vector3(0.3f, 0.02f, 0.06f);
        // The ailerons have opposite iDir signs, 1 on the left and -1 on the right, while both
        // flaps use 1. All five horizontal surfaces share one size.
        sc.sAL = Surface("AileronL", goBody, new Vector3(-0.5f, 0.1f, -0.08f), vtFlap, 1, false);
        sc.sAR = Surface("AileronR", goBody, new Vector3(0.5f, 0.1f, -0.08f), vtFlap, -1, false);
        sc.sFL = Surface("FlapL", goBody, new Vector3(-0.2f, 0.1f, -0.08f), vtFlap, 1, false);
        sc.sFR = Surface("FlapR", goBody, new Vector3(0.2f, 0.1f, -0.08f), vtFlap, 1, false);
        sc.sE = Surface("Elevator", goBody, new Vector3(0, 0.05f, -0.5f), vtFlap, 1, false);
        sc.sE.gameObject.tag = "Elevator";
        // The rudder is the only vertical surface, so Surface gives it X-face aerodynamics instead
        // of Y.
        sc.sR = Surface("Rudder", goBody, new Vector3(0, 0.15f, -0.5f), new Vector3(0.02f, 0.2f, 0.08f), 1, true);
        // The tail gear gets a hinge and servo but no aerodynamics. The two wheels below get
        // neither.
        sc.sTG = Servo(Go("TailGear", goBody.transform, new Vector3(0, -0.05f, -0.45f), typeof(SphereCollider), typeof(Rigidbody)), 1);
        Go("WheelL", goBody.transform, new Vector3(-0.15f, -0.15f, 0.2f), typeof(SphereCollider), typeof(Rigidbody));
        Go("WheelR", goBody.transform, new Vector3(0.15f, -0.15f, 0.2f), typeof(SphereCollider), typeof(Rigidbody));
        return ms;
    }

    static ModelSettings Quadcopter()
    {
        var (ms, goBody) = Model("Quad", 1, ModelSettings.ModelType.Quadcopter, 100, "250 mm | 4 motors", "A stabilised quadcopter with a sport mode.", 30f, 0.2f);
        DroneControl2 dc = goBody.AddComponent<DroneControl2>();
        dc.rbModel = goBody.GetComponent<Rigidbody>();
        // Roll, pitch and yaw read iVectorIndex 2, 0 and 1. Yaw leaves fIFac at its default.
        dc.csRoll = new DroneControl2.ControlSystemInfo { iVectorIndex = 2, fPFac = 1, fIFac = 0.5f, fDFac = 5, fGain = 1, fMaxRotation = 30, fCntrlRate = 30 };
        dc.csPitch = new DroneControl2.ControlSystemInfo { iVectorIndex = 0, fPFac = 1, fIFac = 0.5f, fDFac = 5, fGain = 1, fMaxRotation = 30, fCntrlRate = 30 };
        dc.csYaw = new DroneControl2.ControlSystemInfo { iVectorIndex = 1, fPFac = 0.5f, fDFac = 2, fGain = 1, fMaxRotation = 90, fCntrlRate = 20 };
        // Throttle sets only its control rate; every other field keeps its default.
        dc.csThrottle = new DroneControl2.ControlSystemInfo { fCntrlRate = 1 };
        // Motors 0 to 3: front right, front left, rear left, rear right, as the mixer expects.
        dc.mcMotor = new[] { Lifter("M0", goBody, 0.12f, 0.12f, 1), Lifter("M1", goBody, -0.12f, 0.12f, -1), Lifter("M2", goBody, -0.12f, -0.12f, 1), Lifter("M3", goBody, 0.12f, -0.12f, -1) };
        return ms;
    }

    static ModelSettings Drone(Terrain terrain)
    {
        var (ms, goBody) = Model("Scout", 2, ModelSettings.ModelType.Quadcopter, 300, "450 mm | autopilot", "A drone that holds its altitude and flies waypoints.", 35f, 0.25f);
        DroneControl dc = goBody.AddComponent<DroneControl>();
        dc.fTrgtAngle = 20f;
        dc.fCntrlCoef = 0.05f;
        dc.fVelMax = 5f;
        dc.fVelRiseMax = 2f;
        // A and B at the rear, C and D at the front, as the autopilot's mixer expects.
        dc.mcA = Lifter("MA", goBody, 0.15f, -0.15f, 1);
        // MA and MC are diagonal with spin 1, MB and MD with spin -1, each 0.15 m off both axes.
        dc.mcB = Lifter("MB", goBody, -0.15f, -0.15f, -1);
        dc.mcC = Lifter("MC", goBody, -0.15f, 0.15f, 1);
        dc.mcD = Lifter("MD", goBody, 0.15f, 0.15f, -1);
        DroneNav dn = goBody.AddComponent<DroneNav>();
        dn.terrain = terrain;
        // Both marks hang on the model root, not the fuselage, so they do not follow the
        // fuselage's own transform.
        dn.goMark = Go("Mark", ms.transform, default, typeof(MeshRenderer));
        dn.goMarkN = Go("MarkNext", ms.transform, default, typeof(MeshRenderer));
        dn.m0 = new Material { color = Color.green };
        dn.m1 = new Material { color = Color.blue };
        dn.m2 = new Material { color = Color.red };
        // Three waypoints, all 3 m up.
        dn.vtTPoses = new[] { new Vector3(0, 3, 10), new Vector3(10, 3, 10), new Vector3(10, 3, 0) };
        dn.fTrgtRad = 0.5f;
        dn.fYawRad = 4f;
        return ms;
    }

    static ModelSettings Paraglider()
    {
        var (ms, goBody) = Model("Para", 3, ModelSettings.ModelType.Glider, 150, "3 m wing | slope soarer", "A paraglider steered and braked by its lines.", 45f, 0.5f);
        ParagliderControl pc = goBody.AddComponent<ParagliderControl>();
        pc.fSteerFac = 30f;
        pc.fBrakeFac = 20f;
        // The lines sit 1.5 m above the fuselage at x = -1, 0 and 1. Each has its own Rigidbody,
        // so Shell's vel command moves them along with the fuselage.
        pc.sjControl = new[] { Line("LineL", goBody, -1f), Line("LineC", goBody, 0f), Line("LineR", goBody, 1f) };
        return ms;
    }

    static ModelSettings Helicopter()
    {
        // The helicopter gets only the shared template: no controller, motor or control surface.
        var (ms, goBody) = Model("Heli", 4, ModelSettings.ModelType.Helicopter, 500, "500 size | collective pitch", "A helicopter, still in the workshop.", 50f, 0.2f);
        ms.wIP = true;
        return ms;
    }

    /// <summary>A prefab template: a root with ModelSettings and its Fuselage.</summary>
    static (ModelSettings, GameObject) Model(string sName, int iD, ModelSettings.ModelType type, int iPrice, string sSpecs, string sDesc, float fZoom, float fAlt)
    {
        GameObject goRoot = Go(sName);
        // Shell.Body finds the menu's model by this tag. It then finds the child named Fuselage
        // and climbs to its parent, so both the tag and the nesting must hold.
        goRoot.tag = "Model";
        EngineHost.MarkPrefab(goRoot);
        ModelSettings ms = goRoot.AddComponent<ModelSettings>();
        ms.modelName = sName;
        ms.iD = iD;
        ms.modelType = type;
        ms.price = iPrice;
        // Only iD 0 starts unlocked; every higher number starts locked.
        ms.locked = iD > 0;
        ms.specs = sSpecs;
        ms.description = sDesc;
        ms.menuZoom = fZoom;
        ms.menuCamTAlt = fAlt;
        ms.menuRot = new Vector3(0, 150, 0);
        ms.costPerPart = 10f;
        ms.onBoardPos = new Vector3(0, 0.2f, 0.3f);
        // The fuselage sits 0.5 m above the root with 0.15 × 0.15 × 1 m bounds. Its Rigidbody is
        // the one that motors and controllers are given.
        GameObject goBody = Part("Fuselage", goRoot.transform, new Vector3(0, 0.5f, 0), new Vector3(0.15f, 0.15f, 1f));
        goBody.AddComponent<RealtimeInfo>();
        return (ms, goBody);
    }

    static GameObject Part(string sName, Transform trParent, Vector3 vtPos, Vector3 vtSize)
    {
        // Every part carries its own Rigidbody. Its mesh holds bounds only, centred on the part.
        GameObject go = Go(sName, trParent, vtPos, typeof(Rigidbody));
        go.AddComponent<MeshFilter>().mesh = new Mesh { bounds = new Bounds(Vector3.zero, vtSize) };
        return go;
    }

    static AerodynamicController Aero(GameObject go, bool bX, bool bY)
    {
        // The X and Y factors start at 1 and Z drag at 0.1. Callers that need other values must
        // set them after this call.
        AerodynamicController ac = go.AddComponent<AerodynamicController>();
        ac.acLift = acWingLift;
        ac.acDrag = acWingDrag;
        ac.calcX = bX;
        ac.calcY = bY;
        ac.fLiftFacX = ac.fLiftFacY = 1f;
        ac.fDragFacX = ac.fDragFacY = 1f;
        ac.fDragFacZ = 0.1f;
        return ac;
    }

    /// <summary>A hinged control surface with its servo; a vertical one works on its X face.</summary>
    static Servo Surface(string sName, GameObject goBody, Vector3 vtPos, Vector3 vtSize, int iDir, bool bVertical)
    {
        GameObject go = Part(sName, goBody.transform, vtPos, vtSize);
        Aero(go, bVertical, !bVertical).bIsControlSurface = true;
        return Servo(go, iDir);
    }

    static Servo Servo(GameObject go, int iDir)
    {
        // The hinge is added before the Servo, so it is already on the object when the Servo
        // component is added.
        go.AddComponent<HingeJoint>();
        Servo s = go.AddComponent<Servo>();
        s.fServoStrength = 20f;
        // Every servo gets the same strength of 20 and travel of 25; only iDir differs.
        s.fMaxRot = 25f;
        s.iDir = iDir;
        return s;
    }

    static MotorControl Motor(string sName, GameObject goBody, Vector3 vtPos, Quaternion qRot, int iSpin)
    {
        // The sound source and filters sit on the same object as MotorControl, where Shell reads
        // the AudioSource with GetComponent.
        GameObject go = Go(sName, goBody.transform, vtPos, typeof(MeshRenderer), typeof(AudioSource), typeof(AudioLowPassFilter), typeof(AudioHighPassFilter));
        go.transform.localRotation = qRot;
        go.AddComponent<MeshFilter>().mesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(0.03f, 0.25f, 0.01f)) };
        MotorControl mc = go.AddComponent<MotorControl>();
        // The force goes to the body's Rigidbody, since the propeller object has none of its own.
        mc.rbObj = goBody.GetComponent<Rigidbody>();
        mc.mrProp = go.GetComponent<MeshRenderer>();
        // The blur renderer is a separate child named PropFX, distinct from the blade renderer on
        // the motor object. Shell reports both.
        mc.mrPropFX = Go("PropFX", go.transform, default, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        mc.acLift = acPropLift;
        mc.fPropMass = 0.05f;
        mc.iSpinDir = iSpin;
        return mc;
    }

    /// <summary>A drone's motor, its thrust pointing up; the drone's controller sets its input.</summary>
    static MotorControl Lifter(string sName, GameObject goBody, float fX, float fZ, int iSpin)
    {
        // The motor sits level with the fuselage centre, turned by Euler(-90, 0, 0). Manual input
        // is switched off after Motor returns.
        MotorControl mc = Motor(sName, goBody, new Vector3(fX, 0, fZ), Quaternion.Euler(-90, 0, 0), iSpin);
        mc.bManualInput = false;
        return mc;
    }

    static SpringJoint Line(string sName, GameObject goBody, float fX)
    {
        SpringJoint sj = Go(sName, goBody.transform, new Vector3(fX, 1.5f, 0), typeof(Rigidbody)).AddComponent<SpringJoint>();
        // Every line gets the same stiffness of 100, which Shell prints as stiffness.
        sj.spring = 100f;
        return sj;
    }

    static GameObject Go(string sName, Transform trParent = null, Vector3 vtPos = default, params Type[] types)
    {
        // The listed component types are added by the constructor. The parent is set before
        // localPosition, so the position is relative to the parent, or world space when the parent
        // is null.
        GameObject go = new GameObject(sName, types);
        go.transform.parent = trParent;
        go.transform.localPosition = vtPos;
        return go;
    }

    static GameObject Panel(string sName, Transform trParent, bool bOn)
    {
        GameObject go = Go(sName, trParent);
        go.SetActive(bOn);
        // Only objects made through Panel or Image are recorded, and Shell lists them by their own
        // active flag.
        goToggled.Add(go);
        return go;
    }

    /// <summary>
    /// Texts are not recorded in goToggled; Shell lists them separately with their content.
    /// </summary>
    static Text Text(string sName, Transform trParent) => Go(sName, trParent).AddComponent<Text>();
    static Image Image(string sName, Transform trParent, bool bOn) => Panel(sName, trParent, bOn).AddComponent<Image>();

    static Slider Slider(string sName, Transform trParent, UnityAction<float> listener)
    {
        Slider sl = Go(sName, trParent).AddComponent<Slider>();
        sl.onValueChanged.AddListener(listener);
        return sl;
    }

    static AnalyticsEventTracker Tracker(GameObject go, string sEvent, string sParameter, Component source)
    {
        AnalyticsEventTracker aet = go.AddComponent<AnalyticsEventTracker>();
        aet.eventName = sEvent;
        // Each tracker reports exactly one parameter name.
        aet.parameters = new[] { sParameter };
        aet.source = source;
        return aet;
    }

    /// <summary>A touch stick: a 300 px square at a screen position, with its Stick image.</summary>
    static void Joystick(string sName, Transform trParent, Vector3 vtPos)
    {
        GameObject go = Go(sName, trParent, vtPos, typeof(RectTransform));
        ((RectTransform)go.transform).rect = new Rect(-150, -150, 300, 300);
        Go("Stick", go.transform, default, typeof(RectTransform), typeof(Image));
        go.AddComponent<JoystickVisual>();
    }

    static AnimationCurve Curve(params float[] fKeys)
    {
        // Integer halving drops a trailing odd value: five floats give two keys.
        var keys = new Keyframe[fKeys.Length / 2];
        // Pair i is floats 2i and 2i + 1. AnimationCurve then sorts keys by time, so pairs may be
        // given in any order.
        for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(fKeys[2 * i], fKeys[2 * i + 1]);
        return new AnimationCurve(keys);
    }
}
