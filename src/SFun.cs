using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shared helpers: finding a named object under a parent, and checking the connection.
/// </summary>
public class SFun
{
    /// <summary>
    /// The object of that name among the parent and all its descendants, inactive ones included;
    /// null when there is none.
    /// </summary>
    public static GameObject getChildGameObject(GameObject parent, string name)
    {
        foreach (Transform t in parent.GetComponentsInChildren<Transform>(true))
        {
            if (t.gameObject.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Waits one frame, then reports whether the device has a network connection.
    /// </summary>
    public static IEnumerator checkInternetConnection(Action<bool> action)
    {
        yield return null;
        action(Application.internetReachability != NetworkReachability.NotReachable);
    }
}
