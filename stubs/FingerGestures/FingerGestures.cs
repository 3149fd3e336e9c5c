// Stand-in for the FingerGestures touch-gesture asset: the host's input (a finger going down, moving
// and going up at screen positions) raises the finger down, move, up, tap and long-press events. The
// global touch filter is asked when a finger goes down; a refused finger raises nothing.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures
{
    public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);
    public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
    public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
    public delegate void FingerMoveEventHandler(int fingerIndex, Vector2 fingerPos);
    public delegate void FingerLongPressEventHandler(int fingerIndex, Vector2 fingerPos);
    public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

    /// <summary>Held this long without moving further than TAP_DISTANCE, a finger is a long press.</summary>
    public const float LONG_PRESS_DURATION = 1f;
    public const float TAP_DISTANCE = 15f;

    public static event FingerTapEventHandler OnFingerTap;
    public static event FingerDownEventHandler OnFingerDown;
    public static event FingerUpEventHandler OnFingerUp;
    public static event FingerMoveEventHandler OnFingerMove;
    public static event FingerLongPressEventHandler OnFingerLongPress;

    public static GlobalTouchFilterDelegate GlobalTouchFilter { get; set; }

    static Dictionary<int, Finger> s_fingers = new Dictionary<int, Finger>();

    public class Finger
    {
        internal bool m_longPressed;
        internal bool m_moved;
        internal float m_realStart;

        public int Index { get; internal set; }
        public Vector2 Position { get; internal set; }
        public Vector2 StartPosition { get; internal set; }
        public float StarTime { get; internal set; }
        public float DistanceFromStart { get { return Vector2.Distance(Position, StartPosition); } }
    }

    public static Finger GetFinger(int index)
    {
        Finger finger;
        return s_fingers.TryGetValue(index, out finger) ? finger : null;
    }

    public static void Down(int index, Vector2 position)
    {
        if (GlobalTouchFilter != null && !GlobalTouchFilter(index, position))
            return;
        Finger finger = new Finger();
        finger.Index = index;
        finger.Position = position;
        finger.StartPosition = position;
        finger.StarTime = Time.time;
        finger.m_realStart = Time.realtimeSinceStartup;
        s_fingers[index] = finger;
        if (OnFingerDown != null)
            OnFingerDown(index, position);
    }

    public static void Move(int index, Vector2 position)
    {
        Finger finger = GetFinger(index);
        if (finger == null)
            return;
        finger.Position = position;
        if (finger.DistanceFromStart > TAP_DISTANCE)
            finger.m_moved = true;
        if (OnFingerMove != null)
            OnFingerMove(index, position);
    }

    /// <summary>Called by the host every frame while fingers are down: raises the long press once.</summary>
    public static void Hold()
    {
        foreach (Finger finger in new List<Finger>(s_fingers.Values))
        {
            if (finger.m_longPressed || finger.m_moved || Time.realtimeSinceStartup - finger.m_realStart < LONG_PRESS_DURATION)
                continue;
            finger.m_longPressed = true;
            if (OnFingerLongPress != null)
                OnFingerLongPress(finger.Index, finger.Position);
        }
    }

    public static void Up(int index, Vector2 position)
    {
        Finger finger = GetFinger(index);
        if (finger == null)
            return;
        finger.Position = position;
        float held = Time.realtimeSinceStartup - finger.m_realStart;
        if (OnFingerUp != null)
            OnFingerUp(index, position, held);
        s_fingers.Remove(index);
        if (!finger.m_moved && !finger.m_longPressed && finger.DistanceFromStart <= TAP_DISTANCE && OnFingerTap != null)
            OnFingerTap(index, position);
    }
}
