/*
 * Provides a global string-keyed event hub and the event name constants used with it, and holds
 * several small UI behaviours. EventManager keeps one UnityEvent per name and creates it lazily,
 * so listeners can subscribe before anything triggers. PauseAds forwards a pause button click to
 * AdManager with the "pause" key. SwipePanelLevel drags a panel horizontally after the mouse once
 * SetActiveSwipe(true) records where the drag began. The panel is kept between leftBorderX and
 * half the screen width.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class EventManager
{
    private readonly Dictionary<string, UnityEvent> eventDictionary;
    public static EventManager instance;

    /// <summary>
    /// Private so that instances are only created through Instance.
    /// </summary>
    private EventManager()
    {
        eventDictionary = new Dictionary<string, UnityEvent>();
    }

    public static EventManager Instance
    {
        // Creates the manager on first access, so the static helpers below need no setup call.
        get { return instance ?? (instance = new EventManager()); }
    }

    public static void AddEventListener(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent;
        // The first listener for a name creates its UnityEvent; later ones join the same event.
        if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            Instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void RemoveEventListener(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent;
        // Removing from a name that was never registered does nothing, and an event whose
        // listeners are all removed stays in the dictionary.
        if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent;
        // Triggering a name nobody has subscribed to is silently ignored.
        if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }
}

public class EventNames
{
    public static string NO_MONEY = "no_money";
    public static string CLOUD_LOAD_START = "cloud_load_start";
    public static string CLOUD_LOADED = "cloud_loaded";
    public static string BUY = "buy";
    public static string UPDATE_GUI = "update_gui";
    public static string REWARD_SHOWN = "reward_shown";
    public static string REWARD_CANCELED = "reward_canceled";
}

namespace Levels
{
    public class PanelBase : MonoBehaviour
    {
        
    }
    
}

public class PauseAds : MonoBehaviour
{
    public static int AdsCounter;

    public void BTN_PauseClick()
    {
        AdManager.Instance.Show("pause");
    }
}

namespace Levels
{
     public class SwipePanelLevel : MonoBehaviour
 {
     /// <summary>
     /// Multiplies Time.deltaTime to form the Lerp factor, so higher values make the panel catch up
     /// to the pointer faster.
     /// </summary>
     public float speed = 1;
     public bool isOn = false;
     public float leftBorderX;
     Transform tr;
     Vector3 target;
     Vector3 targetStart;
     Vector3 posStart;
     float px;
 
     void Awake()
     {
         tr = GetComponent<Transform>();
     }
 
     /// <summary>
     /// Passing true snapshots the mouse and panel positions as the drag origin; passing false
     /// stops Update without moving the panel.
     /// </summary>
     public void SetActiveSwipe(bool b)
     {
         isOn = b;
         if (isOn == false) return;
         targetStart = Input.mousePosition;
         posStart = tr.position;
         px = tr.position.x;
     }
 
     void Update()
     {
         if (!isOn) return;
         // Only the horizontal mouse delta is used, e.g. posStart.x 100 with the mouse 50 pixels
         // right of targetStart gives target.x 150.
         target = posStart + new Vector3((Input.mousePosition - targetStart).x, 0f, 0f);
         // px carries the smoothed position between frames, so the panel eases toward the pointer
         // instead of snapping.
         px = Mathf.Lerp(px, target.x, Time.deltaTime * speed);
         tr.position = new Vector3(px, tr.position.y, tr.position.z);
         // Integer division, e.g. a width of 1081 gives 540.
         int maxBorder = Screen.width / 2;
         if (leftBorderX > tr.position.x)
         {
             tr.position = new Vector3(leftBorderX, tr.position.y, tr.position.z);
             // px is reset to the border as well, otherwise the next Lerp would start from the
             // position outside the range.
             px = leftBorderX;
         }
         else if (tr.position.x > maxBorder)
         {
             tr.position = new Vector3(maxBorder, tr.position.y, tr.position.z);
             px = maxBorder;
         }
     }
 }
}
