// Stand-in for GoKit (Prime31's tween library): Go.to, tween configs and properties, Transform extensions.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the tweens. Lives on a hidden DontDestroyOnLoad GameObject "GoKit", made on first use
/// (and made again if it was destroyed); its Update advances every live tween by Time.deltaTime.
/// </summary>
public class Go : MonoBehaviour
{
    static Go instance;
    static readonly List<GoTween> tweens = new List<GoTween>();

    public static GoTween to(Transform target, float duration, GoTweenConfig config)
    {
        EnsureRunner();
        GoTween tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        return tween;
    }

    static void EnsureRunner()
    {
        if (instance != null)
        {
            return;
        }
        GameObject go = new GameObject("GoKit");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<Go>();
    }

    internal static void Remove(GoTween tween)
    {
        tweens.Remove(tween);
    }

    void Update()
    {
        float dt = Time.deltaTime;
        foreach (GoTween tween in tweens.ToArray())
        {
            // Finished, destroyed and orphaned tweens (their transform destroyed) are dropped.
            if (!tween.Advance(dt))
            {
                tweens.Remove(tween);
            }
        }
    }
}

public enum GoEaseType
{
    Linear,
}

/// <summary>
/// One tween: moves its properties from where they stood when it first ran to their end values
/// over its duration (linear), then is complete.
/// </summary>
public class GoTween
{
    readonly Transform target;
    readonly float duration;
    readonly List<AbstractTweenProperty> properties;
    float elapsed;
    bool started;
    bool destroyed;
    bool complete;

    internal GoTween(Transform target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        properties = new List<AbstractTweenProperty>(config.properties);
    }

    /// <summary>Stops the tween where it is.</summary>
    public void destroy()
    {
        destroyed = true;
        Go.Remove(this);
    }

    /// <summary>Advances by dt; false once the tween is done with (complete, destroyed or orphaned).</summary>
    internal bool Advance(float dt)
    {
        if (destroyed || complete || target == null)
        {
            return false;
        }
        if (!started)
        {
            started = true;
            foreach (AbstractTweenProperty property in properties)
            {
                property.Prepare(target);
            }
        }
        elapsed += dt;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        foreach (AbstractTweenProperty property in properties)
        {
            property.Apply(target, t);
        }
        if (t >= 1f)
        {
            complete = true;
            return false;
        }
        return true;
    }
}

/// <summary>What a tween will animate.</summary>
public class GoTweenConfig
{
    internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();

    public GoTweenConfig addTweenProperty(AbstractTweenProperty property)
    {
        properties.Add(property);
        return this;
    }

    /// <summary>Only Linear exists, which is what the tweens do.</summary>
    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        return this;
    }

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new PositionTweenProperty(endValue, isRelative, true));
    }
}

/// <summary>A value of a transform that a tween moves from its start to its end.</summary>
public abstract class AbstractTweenProperty
{
    /// <summary>Takes the start value when the tween first runs.</summary>
    internal abstract void Prepare(Transform target);

    /// <summary>Sets the value at fraction t (0..1) of the way.</summary>
    internal abstract void Apply(Transform target, float t);
}

/// <summary>Moves the world position, or the local one when useLocalPosition.</summary>
public class PositionTweenProperty : AbstractTweenProperty
{
    readonly Vector3 endValue;
    readonly bool isRelative;
    readonly bool useLocalPosition;
    Vector3 start, end;

    public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false)
    {
        this.endValue = endValue;
        this.isRelative = isRelative;
        this.useLocalPosition = useLocalPosition;
    }

    internal override void Prepare(Transform target)
    {
        start = useLocalPosition ? target.localPosition : target.position;
        end = isRelative ? start + endValue : endValue;
    }

    internal override void Apply(Transform target, float t)
    {
        Vector3 value = Vector3.Lerp(start, end, t);
        if (useLocalPosition)
        {
            target.localPosition = value;
        }
        else
        {
            target.position = value;
        }
    }
}

/// <summary>Scales the local scale.</summary>
public class ScaleTweenProperty : AbstractTweenProperty
{
    readonly Vector3 endValue;
    readonly bool isRelative;
    Vector3 start, end;

    public ScaleTweenProperty(Vector3 endValue, bool isRelative = false)
    {
        this.endValue = endValue;
        this.isRelative = isRelative;
    }

    internal override void Prepare(Transform target)
    {
        start = target.localScale;
        end = isRelative ? start + endValue : endValue;
    }

    internal override void Apply(Transform target, float t)
    {
        target.localScale = Vector3.Lerp(start, end, t);
    }
}

/// <summary>GoKit's Transform shortcuts.</summary>
public static class GoKitTweenExtensions
{
    public static GoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().addTweenProperty(new PositionTweenProperty(endValue, isRelative)));
    }

    public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
    }
}
