// Stand-in for UnityEngine's coroutine types: Coroutine, WaitForSeconds, WaitForEndOfFrame ...
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame { }

    // One running coroutine: a stack of enumerators (nested IEnumerator yields run inside it).
    public sealed class Coroutine
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Other }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_YieldFrame;
        internal double m_ResumeTime;
        internal int m_EndOfFramePass;
        internal Coroutine m_WaitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner; m_Routine = routine; m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        // Whether the coroutine may resume in the current step of the frame.
        internal bool Ready(bool endOfFrameStep)
        {
            if (m_Done) return false;
            switch (m_Wait)
            {
                case Wait.EndOfFrame: return endOfFrameStep && m_EndOfFramePass < EngineHost.s_EndOfFramePass;
                case Wait.NextFrame: return !endOfFrameStep && Time.frameCount > m_YieldFrame;
                case Wait.Seconds: return !endOfFrameStep && Time.frameCount > m_YieldFrame && Time.timeAsDouble >= m_ResumeTime;
                case Wait.Other: return !endOfFrameStep && m_WaitFor.m_Done;
                default: return false;
            }
        }

        // Runs the routine until its next yield (or its end).
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Stop();
                    EngineHost.ReportException(e, m_Owner);
                    return;
                }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object current = top.Current;
                m_YieldFrame = Time.frameCount;
                switch (current)
                {
                    case WaitForSeconds w:
                        m_Wait = Wait.Seconds; m_ResumeTime = Time.timeAsDouble + w.m_Seconds; return;
                    case WaitForEndOfFrame _:
                        m_Wait = Wait.EndOfFrame; m_EndOfFramePass = EngineHost.s_EndOfFramePass; return;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        m_Wait = Wait.Other; m_WaitFor = other; return;
                    case IEnumerator nested:
                        m_Stack.Push(nested); continue;
                    // Null and any other yielded object resume on the next frame in this stub,
                    // whereas Unity waits until a yielded AsyncOperation finishes and resumes
                    // after WaitForFixedUpdate only at the next physics step.
                    default:
                        m_Wait = Wait.NextFrame; return;
                }
            }
        }
    }
}
