// Stand-in for UnityEngine's Coroutine, YieldInstruction and WaitForSeconds (Unity engine): a coroutine runs
// on its MonoBehaviour up to each yield and is resumed by the frame loop after Update: `yield return null`
// the next frame, WaitForSeconds once that much scaled time has passed, a Coroutine when it has finished;
// a yielded IEnumerator runs nested.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        // What the coroutine waits for: the frame it yielded in, a time, or another coroutine.
        int m_WaitFrame;
        double m_WaitUntil = double.NaN;
        Coroutine m_WaitFor;
        // The coroutine waiting for this one, resumed as soon as this one ends.
        Coroutine m_Waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal bool IsReady()
        {
            if (m_WaitFor != null)
            {
                return m_WaitFor.m_Done;
            }
            if (!double.IsNaN(m_WaitUntil))
            {
                return Time.Reached(m_WaitUntil);
            }
            return Time.frameCount > m_WaitFrame;
        }

        // Runs the coroutine to its next wait (or its end).
        internal void Resume()
        {
            m_WaitFor = null;
            m_WaitUntil = double.NaN;
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, m_Owner);
                    Finish();
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Finish();
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        m_WaitUntil = Time.s_Time + w.m_Seconds;
                        return;
                    case Coroutine other when !other.m_Done:
                        m_WaitFor = other;
                        other.m_Waiter = this;
                        return;
                    case Coroutine _:
                        continue;
                    default:
                        m_WaitFrame = Time.frameCount;
                        return;
                }
            }
        }

        void Finish()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
            if (m_Waiter != null && !m_Waiter.m_Done && m_Waiter.m_WaitFor == this)
            {
                m_Waiter.Resume();
            }
        }
    }
}
