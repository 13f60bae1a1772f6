using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Message structure with float pair value:
/// float: the seconds since the first message was received, useful to calculate time intervals (ex: duration of a key stroke)
/// string: the content of the message in string format (ex: {"key": 1 /"triggered"}.
/// </summary>
public static class MessageBLE
{
    static object locker = new object();
    static Queue<KeyValuePair<float, string>> m_Messages = new Queue<KeyValuePair<float, string>>();

    //queue of received messages
    public static KeyValuePair<float, string> Message
    {
        get
        {
            lock (locker)
            {
                // HasValue is set before the dequeue, so it turns false when the last message is
                // taken. Reading on an empty queue throws.
                HasValue = m_Messages.Count > 1;
                return m_Messages.Dequeue();
            }
        }
    }

    //unity thread may trigger multiple connection requests, but it could be stored as a message to deal with them in sequence.
    public static void AddMessage(string message)
    {
        lock (locker)
        {
            // The clock starts with the first message, so that message is stamped near zero.
            if (m_StopWatch == null)
                m_StopWatch = Stopwatch.StartNew();
            m_Messages.Enqueue(new KeyValuePair<float, string>(GetTimestampSeconds(), message));
            HasValue = true;
        }
    }


    public static bool HasValue { get; private set; }

    private static Stopwatch m_StopWatch;

    private static float GetTimestampSeconds()
    {
        // Ticks over ticks per second gives seconds, e.g. 30,000,000 / 10,000,000 = 3.0.
        return (float)m_StopWatch.ElapsedTicks / Stopwatch.Frequency;
    }

}
