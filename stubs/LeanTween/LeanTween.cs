// A small working replacement for the LeanTween library, which no registry serves: the calls that
// the game makes. Tweens advance by Time.deltaTime in the Update of a hidden object made on first
// use, end exactly on the end value, and are dropped when their object is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeInOutElastic }

public class LTDescr
{
    public LeanTweenType tweenType = LeanTweenType.linear;

    internal GameObject target;
    internal Vector3 from;
    internal Func<Vector3> to;
    internal Action<Vector3> apply;
    internal float time, passed;
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTween runner;

    /// <summary>Toward the target's position at each step, so a moving target is followed.</summary>
    public static LTDescr move(GameObject gameObject, Transform to, float time) =>
        Add(gameObject, time, gameObject.transform.position, () => to.position, v => gameObject.transform.position = v);

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, time, gameObject.transform.localScale, () => to, v => gameObject.transform.localScale = v);

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time) =>
        scale(rectTransform.gameObject, to, time);

    static LTDescr Add(GameObject target, float time, Vector3 from, Func<Vector3> to, Action<Vector3> apply)
    {
        if (!runner)
            runner = new GameObject("LeanTween").AddComponent<LeanTween>();
        var tween = new LTDescr { target = target, time = time, from = from, to = to, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    void Update()
    {
        foreach (var tween in tweens.ToArray())
        {
            tween.passed += Time.deltaTime;
            float k = Math.Min(tween.passed / tween.time, 1.0f);
            if (tween.target)
                tween.apply(k < 1.0f ? tween.from + (tween.to() - tween.from) * Ease(tween.tweenType, k) : tween.to());
            if (k >= 1.0f || !tween.target)
                tweens.Remove(tween);
        }
    }

    /// <summary>Linear, or an elastic swing about the start and the end.</summary>
    static float Ease(LeanTweenType type, float k)
    {
        if (type == LeanTweenType.linear)
            return k;
        double period = 2 * Math.PI / 4.5, swing = Math.Sin((20 * k - 11.125) * period);
        return (float)(k < 0.5 ? -Math.Pow(2, 20 * k - 10) * swing / 2 : Math.Pow(2, 10 - 20 * k) * swing / 2 + 1);
    }
}
