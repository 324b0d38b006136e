// Stand-in for LeanTween (the tweening library): NOT the real library. A tween runs over the engine
// stand-in's frames by Time.deltaTime, linearly (the ease is kept, not drawn), sets its end value,
// then calls onComplete.
using System;
using System.Collections;
using UnityEngine;

public enum LeanTweenType { linear, easeOutBounce, easeOutBack }

public class LTDescr
{
    public Action onComplete;
    public LeanTweenType ease;
    float delay;

    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }

    internal IEnumerator Run(float time, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
    {
        float passed = 0;
        do
        {
            yield return null;
            passed += Time.deltaTime;
        } while (passed < delay);
        Vector3 from = get(), to = end(from);
        for (passed = 0; passed < time; passed += Time.deltaTime)
        {
            set(from + (to - from) * (passed / time));
            yield return null;
        }
        set(to);
        if (onComplete != null)
            onComplete();
    }
}

public static class LeanTween
{
    public static LTDescr rotateX(GameObject go, float to, float time) { return Rotate(go, time, v => new Vector3(to, v.y, v.z)); }
    public static LTDescr rotateY(GameObject go, float to, float time) { return Rotate(go, time, v => new Vector3(v.x, to, v.z)); }
    public static LTDescr rotateZ(GameObject go, float to, float time) { return Rotate(go, time, v => new Vector3(v.x, v.y, to)); }
    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) { return MoveLocal(go, time, v => to); }
    public static LTDescr moveLocalY(GameObject go, float to, float time) { return MoveLocal(go, time, v => new Vector3(v.x, to, v.z)); }

    static LTDescr Rotate(GameObject go, float time, Func<Vector3, Vector3> end)
    {
        return Tween(go, time, () => go.transform.rotation.eulerAngles, v => go.transform.rotation.eulerAngles = v, end);
    }

    static LTDescr MoveLocal(GameObject go, float time, Func<Vector3, Vector3> end)
    {
        return Tween(go, time, () => go.transform.localPosition, v => go.transform.localPosition = v, end);
    }

    static LTDescr Tween(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
    {
        var tween = new LTDescr();
        Engine.StartCoroutine(go, tween.Run(time, get, set, end));
        return tween;
    }
}
