// Stand-in for iTween (Bob Berkebile's tweening library, global namespace): MoveTo and RotateBy add an
// iTween component to the target that animates its transform over "time" seconds of game time in its
// Update; StopByName stops (destroys) the named animations. Keys read: x, y, z (RotateBy: full turns,
// 1 = 360 degrees), position (MoveTo: a Vector3 or Transform), time (default 1 s), delay, easeType
// (linear, easeIn/Out/InOutQuad, easeIn/Out/InOutSine, easeOutExpo; default easeOutExpo; others linear),
// loopType ("none" stops at the end, "loop" starts again, "pingPong" goes back and forth) and name.
// A new MoveTo or RotateBy on a target replaces the running one of the same kind, except that a call with
// the same arguments as the running one leaves it running (a script calling it each frame keeps one).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
    enum Kind
    {
        MoveTo,
        RotateBy
    }

    Kind m_Kind;
    string m_Name = "";
    string m_Signature = "";
    float m_Time = 1f;
    float m_Delay;
    string m_Ease = "easeOutExpo";
    string m_Loop = "none";

    // MoveTo: the axes given and their target; the start is taken when the animation begins (after the delay).
    bool m_SetX, m_SetY, m_SetZ;
    Vector3 m_To;
    Vector3 m_From;

    // RotateBy: degrees per run, and how much of the run is applied already.
    Vector3 m_Amount;
    float m_Applied;

    float m_Elapsed;
    bool m_Begun;
    bool m_Stopped;

    /// <summary>A Hashtable of the key/value pairs given one after the other.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        if (args == null)
        {
            return h;
        }
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash: the arguments must be key/value pairs; the last key has no value");
        }
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            h[args[i]] = args[i + 1];
        }
        return h;
    }

    /// <summary>Moves the target to the position (or the x, y, z given) over the time.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween t = Add(target, Kind.MoveTo, args);
        if (t == null)
        {
            return;
        }
        object position = Get(args, "position");
        if (position is Transform)
        {
            t.m_To = ((Transform)position).position;
            t.m_SetX = t.m_SetY = t.m_SetZ = true;
        }
        else if (position is Vector3)
        {
            t.m_To = (Vector3)position;
            t.m_SetX = t.m_SetY = t.m_SetZ = true;
        }
        float v;
        if (TryFloat(args, "x", out v)) { t.m_To.x = v; t.m_SetX = true; }
        if (TryFloat(args, "y", out v)) { t.m_To.y = v; t.m_SetY = true; }
        if (TryFloat(args, "z", out v)) { t.m_To.z = v; t.m_SetZ = true; }
    }

    /// <summary>Rotates the target by the x, y, z given, in full turns, around its own axes over the time.</summary>
    public static void RotateBy(GameObject target, Hashtable args)
    {
        iTween t = Add(target, Kind.RotateBy, args);
        if (t == null)
        {
            return;
        }
        float v;
        if (TryFloat(args, "x", out v)) t.m_Amount.x = v * 360f;
        if (TryFloat(args, "y", out v)) t.m_Amount.y = v * 360f;
        if (TryFloat(args, "z", out v)) t.m_Amount.z = v * 360f;
    }

    /// <summary>Stops the target's animations of that name.</summary>
    public static void StopByName(GameObject target, string name)
    {
        if (target == null)
        {
            return;
        }
        foreach (iTween t in target.GetComponents<iTween>())
        {
            if (t.m_Name == name)
            {
                t.Stop();
            }
        }
    }

    /// <summary>Stops every animation of that name in the scene.</summary>
    public static void StopByName(string name)
    {
        foreach (GameObject go in Engine.AllObjects())
        {
            StopByName(go, name);
        }
    }

    static iTween Add(GameObject target, Kind kind, Hashtable args)
    {
        if (target == null)
        {
            Debug.LogError("iTween." + kind + ": no target");
            return null;
        }
        if (args == null)
        {
            args = new Hashtable();
        }
        string signature = kind + "|" + Signature(args);
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running.m_Stopped || running.m_Kind != kind)
            {
                continue;
            }
            if (running.m_Signature == signature)
            {
                return null;
            }
            running.Stop();
        }
        iTween t = target.AddComponent<iTween>();
        t.m_Kind = kind;
        t.m_Signature = signature;
        object name = Get(args, "name");
        t.m_Name = name == null ? "" : name.ToString();
        float v;
        if (TryFloat(args, "time", out v)) t.m_Time = Math.Max(0f, v);
        if (TryFloat(args, "delay", out v)) t.m_Delay = Math.Max(0f, v);
        object ease = Get(args, "easeType");
        if (ease != null) t.m_Ease = ease.ToString();
        object loop = Get(args, "loopType");
        if (loop != null) t.m_Loop = loop.ToString();
        return t;
    }

    void Stop()
    {
        m_Stopped = true;
        Destroy(this);
    }

    void Update()
    {
        if (m_Stopped)
        {
            return;
        }
        m_Elapsed += Time.deltaTime;
        if (m_Elapsed < m_Delay)
        {
            return;
        }
        if (!m_Begun)
        {
            m_Begun = true;
            m_From = transform.position;
        }
        float t = m_Time <= 0f ? 1f : Mathf.Clamp01((m_Elapsed - m_Delay) / m_Time);
        Apply(Ease(m_Ease, t));
        if (t < 1f)
        {
            return;
        }
        string loop = m_Loop.ToLowerInvariant();
        if (loop == "loop" || loop == "pingpong")
        {
            float over = m_Time <= 0f ? 0f : (m_Elapsed - m_Delay) - m_Time;
            m_Elapsed = m_Delay + Math.Max(0f, Math.Min(over, m_Time));
            m_Applied = 0f;
            if (loop == "pingpong")
            {
                Vector3 from = m_From;
                m_From = m_To;
                m_To = from;
                m_Amount = m_Amount * -1f;
            }
            else if (m_Kind == Kind.MoveTo)
            {
                transform.position = m_From;
            }
        }
        else
        {
            Stop();
        }
    }

    void Apply(float eased)
    {
        if (m_Kind == Kind.MoveTo)
        {
            Vector3 p = transform.position;
            if (m_SetX) p.x = m_From.x + (m_To.x - m_From.x) * eased;
            if (m_SetY) p.y = m_From.y + (m_To.y - m_From.y) * eased;
            if (m_SetZ) p.z = m_From.z + (m_To.z - m_From.z) * eased;
            transform.position = p;
        }
        else
        {
            float step = eased - m_Applied;
            m_Applied = eased;
            transform.Rotate(m_Amount * step, Space.Self);
        }
    }

    static float Ease(string type, float t)
    {
        switch (type)
        {
            case "easeInQuad": return t * t;
            case "easeOutQuad": return t * (2f - t);
            case "easeInOutQuad": return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case "easeInSine": return 1f - (float)Math.Cos(t * Math.PI / 2.0);
            case "easeOutSine": return (float)Math.Sin(t * Math.PI / 2.0);
            case "easeInOutSine": return 0.5f * (1f - (float)Math.Cos(t * Math.PI));
            case "easeOutExpo": return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
            default: return t;
        }
    }

    static object Get(Hashtable args, string key)
    {
        foreach (DictionaryEntry e in args)
        {
            string k = e.Key as string;
            if (k != null && string.Equals(k, key, StringComparison.OrdinalIgnoreCase))
            {
                return e.Value;
            }
        }
        return null;
    }

    static bool TryFloat(Hashtable args, string key, out float value)
    {
        object o = Get(args, key);
        value = 0f;
        if (o == null)
        {
            return false;
        }
        try
        {
            value = Convert.ToSingle(o, CultureInfo.InvariantCulture);
            return true;
        }
        catch (FormatException)
        {
            Debug.LogError("iTween: " + key + " is not a number: " + o);
            return false;
        }
        catch (InvalidCastException)
        {
            Debug.LogError("iTween: " + key + " is not a number: " + o);
            return false;
        }
    }

    // The arguments as text, keys sorted, to tell a repeated call from a new one.
    static string Signature(Hashtable args)
    {
        List<string> parts = new List<string>();
        foreach (DictionaryEntry e in args)
        {
            string value;
            if (e.Value is Vector3)
            {
                Vector3 v = (Vector3)e.Value;
                value = v.x.ToString("R", CultureInfo.InvariantCulture) + "," + v.y.ToString("R", CultureInfo.InvariantCulture) + "," + v.z.ToString("R", CultureInfo.InvariantCulture);
            }
            else if (e.Value is UnityEngine.Object)
            {
                value = "#" + ((UnityEngine.Object)e.Value).GetInstanceID().ToString(CultureInfo.InvariantCulture);
            }
            else if (e.Value is IFormattable)
            {
                value = ((IFormattable)e.Value).ToString(null, CultureInfo.InvariantCulture);
            }
            else
            {
                value = Convert.ToString(e.Value, CultureInfo.InvariantCulture);
            }
            parts.Add(Convert.ToString(e.Key).ToLowerInvariant() + "=" + value);
        }
        parts.Sort(StringComparer.Ordinal);
        return string.Join(";", parts.ToArray());
    }
}
