// Stand-in for the iTween asset: each tween is an iTween component on the tweened object, run over the host's frames, with callbacks sent by name.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only six ease types here, where iTween defines many more, such as spring, punch and the in,
    /// out and in-out forms of each curve.
    /// </summary>
    public enum EaseType { linear, easeOutQuad, easeInOutQuad, easeInCubic, easeOutExpo, easeOutBounce }

    Hashtable args;
    string kind;
    string tweenName;
    float time = 1f;
    float delay;
    float elapsed;
    EaseType ease = EaseType.easeOutExpo;
    bool running;
    Vector3 from3, to3, moved;
    Color fromColor, toColor;
    float fromFloat, toFloat;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable(args.Length / 2);
        // An odd argument count drops the last value here; iTween logs an error and returns null
        // instead.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            h[args[i]] = args[i + 1];
        }
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "moveto"); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "moveby"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotateto"); }
    public static void LookTo(GameObject target, Hashtable args) { Launch(target, args, "lookto"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "valueto"); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shakeposition"); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, "punchposition"); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punchscale"); }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        ShakePosition(target, Hash("amount", amount, "time", time));
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>())
        {
            t.Kill();
        }
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween t in target.GetComponents<iTween>())
        {
            if (t.tweenName == name) t.Kill();
        }
    }

    // Turns the object a step toward looktarget each call; `time` is how long the turn takes.
    public static void LookUpdate(GameObject target, Vector3 looktarget, float time)
    {
        Transform tr = target.transform;
        Vector3 a = tr.eulerAngles;
        tr.LookAt(looktarget);
        Vector3 b = tr.eulerAngles;
        float t = time > 0f ? Mathf.Clamp01(Time.deltaTime / time) : 1f;
        tr.eulerAngles = new Vector3(Clerp(a.x, b.x, t), Clerp(a.y, b.y, t), Clerp(a.z, b.z, t));
    }

    public static void PutOnPath(GameObject target, Transform[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }

    public static void PutOnPath(Transform target, Transform[] path, float percent)
    {
        target.position = PointOnPath(path, percent);
    }

    // A Catmull-Rom spline through the nodes, with the ends extended by mirroring; percent is spread evenly over the sections.
    public static Vector3 PointOnPath(Transform[] path, float percent)
    {
        int n = path.Length;
        if (n < 2) return path[0].position;
        Vector3[] p = new Vector3[n + 2];
        for (int i = 0; i < n; i++)
        {
            p[i + 1] = path[i].position;
        }
        p[0] = p[1] + (p[1] - p[2]);
        p[n + 1] = p[n] + (p[n] - p[n - 1]);
        int sections = n - 1;
        float s = Mathf.Clamp01(percent) * sections;
        int k = System.Math.Min((int)s, sections - 1);
        float u = s - k;
        Vector3 a = p[k], b = p[k + 1], c = p[k + 2], d = p[k + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
    }

    // Editor gizmo drawing: nothing is drawn here.
    public static void DrawPath(Transform[] path, Color color)
    {
    }

    /// <summary>
    /// Only time, delay, easetype, speed, name and the keys each kind reads have an effect here;
    /// iTween's looptype, islocal and onstart keys are ignored.
    /// </summary>
    static void Launch(GameObject target, Hashtable args, string kind)
    {
        Hashtable h = new Hashtable();
        foreach (DictionaryEntry e in args)
        {
            object v = e.Value;
            if (v is int) v = (float)(int)v;
            else if (v is double) v = (float)(double)v;
            h[e.Key.ToString().ToLower()] = v;
        }
        iTween t = target.AddComponent<iTween>();
        t.args = h;
        t.kind = kind;
        t.tweenName = h["name"] as string;
        if (h.Contains("time")) t.time = (float)h["time"];
        if (h.Contains("delay")) t.delay = (float)h["delay"];
        if (h.Contains("easetype")) t.ease = (EaseType)h["easetype"];
    }

    void Kill()
    {
        running = false;
        enabled = false;
        Destroy(this);
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (!running)
        {
            delay -= dt;
            if (delay > 0f) return;
            Begin();
        }
        elapsed += dt;
        float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Apply(p);
        if (p >= 1f) Complete();
    }

    // A newer tween of the same kind on the object replaces a running one, as the library does.
    void Begin()
    {
        running = true;
        foreach (iTween t in GetComponents<iTween>())
        {
            if (t != this && t.running && t.kind == kind) t.Kill();
        }
        Transform tr = transform;
        switch (kind)
        {
            case "moveto":
                from3 = tr.position;
                to3 = Target(from3, "position");
                if (args.Contains("speed")) time = Vector3.Distance(from3, to3) / (float)args["speed"];
                break;
            case "moveby":
            case "shakeposition":
            case "punchposition":
            case "punchscale":
                from3 = kind == "shakeposition" ? tr.position : kind == "punchscale" ? tr.localScale : tr.localPosition;
                to3 = args["amount"] is Vector3 ? (Vector3)args["amount"] : Target(Vector3.zero, "amount");
                break;
            case "rotateto":
                from3 = tr.eulerAngles;
                to3 = Target(from3, "rotation");
                break;
            case "lookto":
                from3 = tr.eulerAngles;
                Quaternion keep = tr.rotation;
                object look = args["looktarget"];
                tr.LookAt(look is Transform ? ((Transform)look).position : (Vector3)look);
                to3 = tr.eulerAngles;
                tr.rotation = keep;
                if (args["axis"] as string == "y") to3 = new Vector3(from3.x, to3.y, from3.z);
                break;
            case "valueto":
                object f = args["from"], t = args["to"];
                if (f is Vector3) { from3 = (Vector3)f; to3 = (Vector3)t; }
                else if (f is Color) { fromColor = (Color)f; toColor = (Color)t; }
                else { fromFloat = (float)f; toFloat = (float)t; }
                break;
        }
    }

    Vector3 Target(Vector3 start, string key)
    {
        object v = args[key];
        if (v is Transform) return kind == "rotateto" ? ((Transform)v).eulerAngles : ((Transform)v).position;
        if (v is Vector3) return (Vector3)v;
        if (args.Contains("x")) start.x = (float)args["x"];
        if (args.Contains("y")) start.y = (float)args["y"];
        return start;
    }

    void Apply(float p)
    {
        float e = Ease(ease, p);
        Transform tr = transform;
        switch (kind)
        {
            case "moveto":
                tr.position = from3 + (to3 - from3) * e;
                break;
            case "moveby":
                Vector3 now = to3 * e;
                tr.Translate(now - moved, Space.Self);
                moved = now;
                break;
            case "rotateto":
            case "lookto":
                tr.eulerAngles = new Vector3(Clerp(from3.x, to3.x, e), Clerp(from3.y, to3.y, e), Clerp(from3.z, to3.z, e));
                break;
            case "shakeposition":
                float left = 1f - p;
                tr.position = from3 + new Vector3(Random.Range(-to3.x, to3.x), Random.Range(-to3.y, to3.y), Random.Range(-to3.z, to3.z)) * left;
                break;
            case "punchposition":
                tr.localPosition = from3 + to3 * Punch(p);
                break;
            case "punchscale":
                tr.localScale = from3 + to3 * Punch(p);
                break;
            case "valueto":
                object v;
                if (args["from"] is Vector3) v = from3 + (to3 - from3) * e;
                else if (args["from"] is Color) v = Color.Lerp(fromColor, toColor, e);
                else v = fromFloat + (toFloat - fromFloat) * e;
                // The update is always sent to this object; iTween sends it to onupdatetarget when
                // that is given.
                gameObject.SendMessage((string)args["onupdate"], v, SendMessageOptions.DontRequireReceiver);
                break;
        }
    }

    void Complete()
    {
        Kill();
        string name = args["oncomplete"] as string;
        if (name == null) return;
        GameObject target = args["oncompletetarget"] as GameObject;
        if (target == null) target = gameObject;
        // No oncompleteparams value is passed here, unlike iTween, which sends it with the message
        // when it is given.
        target.SendMessage(name, SendMessageOptions.DontRequireReceiver);
    }

    // A kick toward +amount that swings back and dies away, ending at rest.
    static float Punch(float p)
    {
        return p >= 1f ? 0f : System.MathF.Sin(p * System.MathF.PI * 6f) * (1f - p);
    }

    static float Clerp(float a, float b, float t)
    {
        float d = ((b - a) % 360f + 540f) % 360f - 180f;
        return a + d * t;
    }

    static float Ease(EaseType type, float p)
    {
        switch (type)
        {
            case EaseType.easeOutQuad:
                return p * (2f - p);
            case EaseType.easeInOutQuad:
                return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
            case EaseType.easeInCubic:
                return p * p * p;
            case EaseType.easeOutExpo:
                return p >= 1f ? 1f : 1f - System.MathF.Pow(2f, -10f * p);
            case EaseType.easeOutBounce:
                if (p < 1f / 2.75f) return 7.5625f * p * p;
                if (p < 2f / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
                if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
                p -= 2.625f / 2.75f;
                return 7.5625f * p * p + 0.984375f;
            default:
                return p;
        }
    }
}
