/*
 * A name-keyed event bus. Each event name maps to one UnityEvent taking a single object argument;
 * listeners attach by name, and TriggerEvent invokes every listener under that name with the given
 * payload. All the static methods go through Instance, which finds the EventManager in the scene
 * on first use and creates its dictionary at that moment. Payloads are untyped, so each listener
 * casts the argument to the class its sender used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Created only by _Init, which runs when Instance first locates this component.
    /// </summary>
    private Dictionary<string, UnityEvent<object>> _eventDictionary;

    private static EventManager _eventManager;
    public static EventManager Instance
    {
        get
        {
            // Unity's overloaded bool check treats a destroyed component as missing, so a
            // destroyed manager is searched for again.
            if (!_eventManager)
            {
                _eventManager = FindObjectOfType (typeof (EventManager)) as EventManager;

                if (!_eventManager)
                {
                    Debug.LogError ("There needs to be one active Event Manager script on a GameObject in your scene");
                }
                else
                {
                    _eventManager._Init ();
                }
            }

            return _eventManager;
        }
    }

    void _Init()
    {
        if (_eventDictionary == null)
        {
            _eventDictionary = new Dictionary<string, UnityEvent<object>>();
        }
    }

    public static void StartListening(string eventName, UnityAction<object> listener)
    {
        UnityEvent<object> thisEvent;
        // The first listener for a name creates that name's UnityEvent; later listeners join it.
        if (Instance._eventDictionary.TryGetValue (eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        } 
        else 
        {
            thisEvent = new UnityEvent<object>();
            thisEvent.AddListener(listener);
            Instance._eventDictionary.Add (eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction<object> listener)
    {
        // Returns quietly when no manager has been resolved yet, rather than searching the scene
        // for one.
        if (_eventManager == null) return;
		
        UnityEvent<object> thisEvent;
        if (Instance._eventDictionary.TryGetValue (eventName, out thisEvent))
        {
            thisEvent.RemoveListener (listener);
        }
    }

    public static void TriggerEvent(string eventName, object arg = null)
    {
        UnityEvent<object> thisEvent;
        
        // A name with no listeners is dropped without any log. When arg is omitted, listeners
        // receive null.
        if (Instance._eventDictionary.TryGetValue (eventName, out thisEvent))
        {
            Debug.Log("eventNameTriggered::" + eventName);
            thisEvent.Invoke(arg);
        }
    }
}
