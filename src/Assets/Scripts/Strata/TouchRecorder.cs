/*
 * Turns per-frame touch input into one growing TouchRecord per finger and reports it through three
 * static callbacks when a touch begins, moves and ends. On iPhone builds it reads Input.touches,
 * keyed by finger id; on every other platform the left mouse button stands in for a single finger
 * with id 0. A record stays in touchRecords from its first entry until its end frame, so each
 * callback receives the whole history of entries up to that point. Subscribers attach to the
 * static actions directly, and every subscriber receives the same record object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchRecorder : MonoBehaviour
{
    /// <summary>
    /// The actions are static, so subscribers receive events from any TouchRecorder instance; each
    /// action is null-checked before it is invoked.
    /// </summary>
    static public Action<TouchRecord> OnTouchBegin;
    static public Action<TouchRecord> OnTouchMove;
    static public Action<TouchRecord> OnTouchEnd;

    public class TouchEntry
    {
        public Vector2 deltaPosition;
        public float deltaTime;
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
        public int tapCount;
        public DateTime timestamp;

        public TouchEntry() {}

        public TouchEntry(Touch t, DateTime ts)
        {
            deltaPosition = t.deltaPosition;
            deltaTime = t.deltaTime;
            fingerId = t.fingerId;
            phase = t.phase;
            position = t.position;
            tapCount = t.tapCount;
            timestamp = ts;
        }
    }

    /// <summary>
    /// Entries are kept in arrival order: the first entry is where the touch began and the last is
    /// the most recent.
    /// </summary>
    public class TouchRecord
    {
        public int fingerID = -1;
        public List<TouchEntry> touches = new List<TouchEntry>();

        public TouchRecord(int id)
        {
            fingerID = id;
        }

        public TouchEntry this[int index]
        {
            get {return touches[index];}
        }

        public void Add(Touch touch, DateTime time)
        {
            touches.Add(new TouchEntry(touch, time));
        }
    }

    private List<TouchRecord> touchRecords = new List<TouchRecord>();

    void Update()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            foreach(Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    // A Began phase for a finger that already has an open record is ignored, so
                    // each finger id has at most one record.
                    if (touchRecords.Find(x => x.fingerID == touch.fingerId) == null)
                    {
                        TouchRecord record = new TouchRecord(touch.fingerId);
                        touchRecords.Add(record);
                        record.Add(touch, DateTime.Now);
                        if (OnTouchBegin != null)
                            OnTouchBegin(record);
                    }
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    TouchRecord record = touchRecords.Find(x => x.fingerID == touch.fingerId);
                    if (record != null)
                    {
                        record.Add(touch, DateTime.Now);
                        // A Canceled touch still gets its final entry and is removed, but only an
                        // Ended touch notifies OnTouchEnd.
                        if (touch.phase == TouchPhase.Ended && OnTouchEnd != null)
                            OnTouchEnd(record);
                        // The record is removed after the callback so that listeners can still
                        // read the complete record.
                        touchRecords.Remove(record);
                    }
                }
                else  // Moving or stationary
                {
                    // Moved and Stationary touches both append an entry and fire OnTouchMove, so a
                    // finger held still still produces a callback every frame.
                    TouchRecord record = touchRecords.Find(x => x.fingerID == touch.fingerId);
                    if (record != null)
                    {
                        record.Add(touch, DateTime.Now);
                        if (OnTouchMove != null)
                            OnTouchMove(record);
                    }
                }
            }
        }
        else  // Not a device...
        {
            // A mouse press opens a record only when none is open, which limits the mouse to one
            // simulated finger.
            if (touchRecords.Count == 0 && Input.GetMouseButton(0))
            {
                TouchEntry entry = new TouchEntry();
                entry.deltaPosition = Vector2.zero;
                entry.deltaTime = 0;
                entry.fingerId = 0;
                entry.phase = TouchPhase.Began;
                entry.position = Input.mousePosition;
                entry.tapCount = 1;
                entry.timestamp = DateTime.Now;

                TouchRecord record = new TouchRecord(0);
                touchRecords.Add(record);
                record.touches.Add(entry);

                if(OnTouchBegin != null)
                    OnTouchBegin(record);
            }

            // This also runs on the press frame, so a new record gets its Began entry followed at
            // once by a Moved entry with zero position delta, and OnTouchBegin and OnTouchMove
            // both fire in that frame.
            if (touchRecords.Count == 1)
            {
                TouchRecord record = touchRecords[0];
                TouchEntry touch = record.touches[record.touches.Count - 1];

                Vector2 newPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                TouchEntry entry = new TouchEntry();
                entry.deltaPosition = newPos - touch.position;
                // Delta time is wall-clock seconds since the previous entry, taken from DateTime
                // rather than from Unity's frame time.
                entry.deltaTime = (float)(DateTime.Now - touch.timestamp).TotalSeconds;
                entry.fingerId = 0;
                // The release is detected on the first frame the button is no longer held, so the
                // Ended entry carries the mouse position of that frame.
                entry.phase = Input.GetMouseButton(0) ? TouchPhase.Moved : TouchPhase.Ended;
                entry.position = newPos;
                entry.tapCount = 0;
                entry.timestamp = DateTime.Now;

                record.touches.Add(entry);

                // Alert the listeners.
                if (entry.phase == TouchPhase.Ended)
                {
                    if (OnTouchEnd != null)
                        OnTouchEnd(record);
                    touchRecords.Remove(record);
                }
                else
                {
                    if (OnTouchMove != null)
                        OnTouchMove(record);
                }
            }
        }
    }
}
