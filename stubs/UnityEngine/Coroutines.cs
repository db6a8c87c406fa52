// Stand-in for Unity's coroutines: null waits a frame, WaitForSeconds waits scaled time, a nested
// IEnumerator (WaitUntil among them) runs inside its parent, and a Coroutine waits for another.
using System;
using System.Collections;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        float resumeAt;
        Coroutine waitFor;
        int lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop() => done = true;

        internal void Step()
        {
            if (done || lastFrame == Engine.FrameCount)
                return;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                done = true;
                return;
            }
            if (Time.time < resumeAt || (waitFor != null && !waitFor.done))
                return;
            Advance();
        }

        internal void Advance()
        {
            lastFrame = Engine.FrameCount;
            resumeAt = 0;
            waitFor = null;
            try
            {
                // A routine that runs 100000 steps without yielding a wait is stopped here, and an
                // InvalidOperationException goes to Engine.Error; in Unity such a loop freezes the
                // player.
                for (int guard = 0; guard < 100000; guard++)
                {
                    if (done)
                        return;
                    var top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        if (stack.Count == 0)
                        {
                            done = true;
                            return;
                        }
                        continue;
                    }
                    switch (top.Current)
                    {
                        case WaitForSeconds w:
                            resumeAt = Time.time + w.seconds;
                            return;
                        case Coroutine c:
                            waitFor = c;
                            return;
                        case IEnumerator nested:
                            stack.Push(nested);
                            continue;
                        default:
                            return;
                    }
                }
                throw new InvalidOperationException("coroutine never yields");
            }
            catch (Exception e)
            {
                done = true;
                Engine.Error(e);
            }
        }
    }
}
