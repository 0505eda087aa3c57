// The console: one typed command a line, run against the engine stand-in; the screen as text.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Shell
{
    /// <summary>
    /// Program prints this text at start and after any command it rejects; Run also returns it for
    /// an unknown first word.
    /// </summary>
    public const string Help = @"Commands:
  frames N         run N frames (60 a second)
  press M [a]      call the handler M of a live script, as its button, toggle or slider does;
                   a is a number, true or false, or an object's name
  buy ID           buy cash_250, cash_500, cash_1000 or cash_10000 in the open store
  axis NAME V      set an input axis (Throttle, Yaw, Pitch, Roll, ...)
  touch ID X Y     put finger ID on the screen at pixel X, Y (1280 x 720, origin bottom left)
  move ID X Y      move it;   lift ID [cancel]   lift it, or have the system cancel it
  pos X Y Z        place the flown (or shown) model;  att X Y Z  its attitude in degrees
  vel X Y Z        its velocity in m/s;  spin X Y Z  its angular velocity in rad/s
  break [NAME]     break a joint of the model, as a crash would
  show             the screen;  quit  end, through Application.Quit";

    /// <summary>Runs one command line and returns what it prints.</summary>
    public static string Run(string sLine)
    {
        // RemoveEmptyEntries makes repeated spaces harmless. A blank line then yields no words and
        // returns an empty string, which Program does not print.
        string[] w = sLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        // Numbers are parsed with the invariant culture, so 0.5 is read the same on any locale. A
        // missing word throws IndexOutOfRangeException and a bad number throws FormatException,
        // and Program catches both and shows Help.
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        Vector3 V() => new Vector3(F(1), F(2), F(3));
        switch (w[0])
        {
            // Without a count, one frame is run.
            case "frames": EngineHost.Frames(w.Length > 1 ? int.Parse(w[1]) : 1); return "";
            case "press": return Press(w[1], w.Length > 2 ? w[2] : null);
            case "buy":
                // Only a live button whose productId equals the typed word is found; otherwise a
                // hint comes back instead of a purchase.
                IAPButton btn = EngineHost.Live<IAPButton>().FirstOrDefault(b => b.productId == w[1]);
                if (btn == null) return "no store button " + w[1] + " (open the store first)";
                btn.PurchaseProduct();
                return "";
            case "axis": Input.SetAxis(w[1], F(2)); return "";
            case "touch": Input.TouchDown(int.Parse(w[1]), new Vector2(F(2), F(3))); return "";
            case "move": Input.TouchMove(int.Parse(w[1]), new Vector2(F(2), F(3))); return "";
            // Only the literal word cancel gives a canceled touch; any other second word, or none,
            // ends it normally.
            case "lift": Input.TouchUp(int.Parse(w[1]), w.Length > 2 && w[2] == "cancel" ? TouchPhase.Canceled : TouchPhase.Ended); return "";
            case "pos": Body().transform.position = V(); return "";
            case "att": Body().transform.eulerAngles = V(); return "";
            // Every Rigidbody of the model gets the same velocity, wheels and lines included,
            // while spin sets only the fuselage.
            case "vel": foreach (Rigidbody rb in Model().GetComponentsInChildren<Rigidbody>()) rb.velocity = V(); return "";
            case "spin": Body().angularVelocity = V(); return "";
            case "break":
                // With no name the first joint found is taken; with a name, the first joint of
                // that name.
                Joint jt = Model().GetComponentsInChildren<Joint>().FirstOrDefault(j => w.Length < 2 || j.name == w[1]);
                if (jt == null) return "no joint to break";
                UnityEngine.Object.Destroy(jt);
                return "broke " + jt.name;
            case "show": return Screen();
            case "quit": Application.Quit(); return "";
            default: return Help;
        }
    }

    /// <summary>The flown model's fuselage, else the one shown in the menu.</summary>
    public static Rigidbody Body()
    {
        // A flown model takes precedence. In the menu, Body falls back to the object tagged Model,
        // and it returns null when there is none. Model() then throws NullReferenceException,
        // which Program catches.
        if (GameMan.rbActive) return GameMan.rbActive;
        GameObject goShown = GameObject.FindWithTag("Model");
        return goShown ? goShown.transform.Find("Fuselage").GetComponent<Rigidbody>() : null;
    }

    static GameObject Model() => Body().transform.parent.gameObject;

    /// <summary>The scene's first object of that name, active or not.</summary>
    public static GameObject Named(string sName) => EngineHost.Live<Transform>(true).Select(x => x.gameObject).FirstOrDefault(g => g.name == sName);

    /// <summary>Calls the first live script's public handler of that name with the argument.</summary>
    public static string Press(string sMethod, string sArg)
    {
        foreach (MonoBehaviour b in EngineHost.Live<MonoBehaviour>())
        {
            // Methods are matched by name and by parameter count: none without an argument,
            // exactly one with it. The first live script that has a match wins, so a same-named
            // handler on a later script is never called.
            MethodInfo m = b.GetType().GetMethods().FirstOrDefault(x => x.Name == sMethod && x.GetParameters().Length == (sArg == null ? 0 : 1));
            if (m == null) continue;
            object[] args = sArg == null ? null : new[] { Arg(m.GetParameters()[0].ParameterType, sArg) };
            // Exceptions thrown inside the handler are unwrapped and logged, so the command still
            // returns normally. Argument parsing errors happen before Invoke and reach Program
            // instead.
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return "";
        }
        return "no live script has " + sMethod;
    }

    static object Arg(Type t, string s)
    {
        // A GameObject argument is looked up by name and becomes null if nothing matches. Other
        // numeric types pass through float, so 2.7 for an int parameter becomes 3 through
        // Convert's rounding.
        if (t == typeof(GameObject)) return Named(s);
        if (t == typeof(bool)) return bool.Parse(s);
        return Convert.ChangeType(float.Parse(s, CultureInfo.InvariantCulture), t);
    }

    static string Screen()
    {
        var sb = new StringBuilder();
        // Money here is the saved value from PlayerPrefs, which may differ from what the money
        // text shows.
        sb.AppendLine($"scene {SceneManager.GetActiveScene().name} | saved money {PlayerPrefs.GetInt("Money")} | time scale {Time.timeScale:0.##} | volume {AudioListener.volume:0.##}");
        // Line breaks become " / " so each text stays on one line.
        foreach (Text t in EngineHost.Live<Text>()) sb.AppendLine($"  {t.name}: {t.text.Replace("\n", " / ")}");
        // The g && test skips entries whose objects have been destroyed.
        sb.AppendLine("on:  " + string.Join(", ", Scenes.goToggled.Where(g => g && g.activeSelf).Select(g => g.name)));
        sb.AppendLine("off: " + string.Join(", ", Scenes.goToggled.Where(g => g && !g.activeSelf).Select(g => g.name)));
        Camera cam = EngineHost.Live<Camera>().FirstOrDefault();
        if (cam) sb.AppendLine($"camera {cam.transform.position} fov {cam.fieldOfView:0.0}");
        Rigidbody rbBody = Body();
        if (rbBody)
        {
            GameObject goModel = Model();
            sb.AppendLine($"model {goModel.GetComponent<ModelSettings>().modelName} at {rbBody.transform.position} attitude {rbBody.transform.eulerAngles}");
            foreach (Rigidbody rb in goModel.GetComponentsInChildren<Rigidbody>()) sb.AppendLine($"  {rb.name}: velocity {rb.velocity} force {rb.force} torque {rb.torque}");
            foreach (MotorControl mc in goModel.GetComponentsInChildren<MotorControl>())
            {
                AudioSource asMotor = mc.GetComponent<AudioSource>();
                sb.AppendLine($"  motor {mc.name}: input {mc.fIn:0.000} spin {mc.fRpS:0.0} sound {asMotor.volume:0.00} pitch {asMotor.pitch:0.00} blade {(mc.mrProp.enabled ? "on" : "off")} blur {(mc.mrPropFX.enabled ? "on" : "off")}");
            }
            foreach (HingeJoint hj in goModel.GetComponentsInChildren<HingeJoint>()) sb.AppendLine($"  hinge {hj.name}: target {hj.spring.targetPosition:0.0}");
            foreach (SpringJoint sj in goModel.GetComponentsInChildren<SpringJoint>()) sb.AppendLine($"  line {sj.name}: stiffness {sj.spring:0.0}");
        }
        // Each particle system is labelled by its parent's name, which is how the menu's and the
        // trainer's smoke are told apart.
        foreach (ParticleSystem ps in EngineHost.Live<ParticleSystem>()) sb.AppendLine($"smoke {ps.transform.parent.name}: {(ps.isEmitting ? "on" : "off")} speed {ps.main.startSpeed:0.0000}");
        foreach (Transmitter tx in EngineHost.Live<Transmitter>()) sb.AppendLine($"transmitter sticks: left {tx.transform.Find("Stick_L").localEulerAngles} right {tx.transform.Find("Stick_R").localEulerAngles}");
        foreach (Wind wd in EngineHost.Live<Wind>()) sb.AppendLine($"wind needle {wd.goNeedle.transform.eulerAngles.z:0} speed now {Wind.fWindSpdCurr:0.00}");
        sb.Append($"channels {Receiver.fInC1:0.00} {Receiver.fInC2:0.00} {Receiver.fInC3:0.00} {Receiver.fInC4:0.00} | {Receiver.iInC5} {Receiver.iInC6} {Receiver.iInC7} {Receiver.iInC8}");
        return sb.ToString();
    }
}
