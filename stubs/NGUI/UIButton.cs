// Stand-in for NGUI's button (UIButton) and its click list entries (EventDelegate).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// A button: a click (the start's `tap` sends "OnClick") runs its onClick list, but only while the
/// button is enabled and its object active, as a disabled NGUI button ignores touches.
/// </summary>
public class UIButton : MonoBehaviour
{
    public GameObject tweenTarget;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public void OnClick()
    {
        if (!isActiveAndEnabled || onClick == null)
        {
            return;
        }
        // A copy, in case a handler changes the list.
        foreach (EventDelegate del in onClick.ToArray())
        {
            if (del != null)
            {
                del.Execute();
            }
        }
    }
}

/// <summary>One entry of a click list: a public parameterless method on a behaviour, by name.</summary>
[Serializable]
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute()
    {
        if (target == null || string.IsNullOrEmpty(methodName))
        {
            return;
        }
        MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
        if (method == null)
        {
            Debug.LogWarning("EventDelegate: " + target.GetType().Name + " has no public method " + methodName + "()");
            return;
        }
        try
        {
            method.Invoke(target, null);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            // Let the handler's own exception through, not the reflection wrapper.
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}
