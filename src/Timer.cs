using System;
using UnityEngine;

/// <summary>
/// Counts down from a start ref in UTC seconds since 1970, the clock the room's stage start ref
/// is written in, so that every client's countdown ends together.
/// </summary>
public class Timer : MonoBehaviour
{
    /// <summary>
    /// Seconds left.
    /// </summary>
    public float m_currentTime;

    private double _startRef;
    private float _duration;
    private bool _launched;

    public bool isEnded => _launched && Left() <= 0;

    /// <summary>
    /// Seconds since the start ref.
    /// </summary>
    public float TimePassed => _launched ? (float)(Now() - _startRef) : 0;

    public void Launch(double startRef, float seconds)
    {
        _startRef = startRef;
        _duration = seconds;
        _launched = true;
        m_currentTime = Left();
    }

    /// <summary>
    /// A new duration, counted from now or from the start ref.
    /// </summary>
    public void SetDuration(float seconds, bool fromNow)
    {
        if (fromNow)
        {
            _startRef = Now();
        }
        _duration = seconds;
        m_currentTime = Left();
    }

    private void Update()
    {
        if (_launched)
        {
            m_currentTime = Left();
        }
    }

    private float Left()
    {
        return Math.Max(0, (float)(_startRef + _duration - Now()));
    }

    private static double Now()
    {
        return Facebook.Unity.Utilities.TotalSeconds(DateTime.UtcNow);
    }
}
