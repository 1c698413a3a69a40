// Stands in for Unity's coroutine machinery: Coroutine, the yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Only isDone is offered, while Unity's AsyncOperation also has progress, priority and
    /// allowSceneActivation.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool _done;
        public bool isDone { get { return _done; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly string MethodName;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool Done;
        internal bool AtEndOfFrame;     // waiting for the end of a frame after frame EndOfFrameAfter
        internal int EndOfFrameAfter;
        double _resumeTime = -1;        // waiting for this game time
        int _resumeFrame;               // waiting for the next frame (at least)
        Coroutine _child;               // waiting for a nested coroutine
        AsyncOperation _operation;      // waiting for a scene load
        Coroutine _waiter;              // a coroutine waiting for this one

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner; MethodName = methodName;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
            EngineHost.Coroutines.Remove(this);
        }

        internal bool Ready
        {
            get
            {
                if (Done || AtEndOfFrame || _child != null) return false;
                if (_operation != null) return _operation.isDone;
                return Time.frameCount >= _resumeFrame && (_resumeTime < 0 || EngineHost.GameTime >= _resumeTime - 1e-6);
            }
        }

        // Runs the routine up to its next yield and records what it waits for.
        internal void Advance()
        {
            AtEndOfFrame = false; _resumeTime = -1; _child = null; _operation = null;
            while (!Done)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (Done) return;
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { _stack.Push(nested); continue; }
                Coroutine child = y as Coroutine;
                if (child != null)
                {
                    if (child.Done) continue;
                    _child = child;
                    child._waiter = this;
                    return;
                }
                _resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds) _resumeTime = EngineHost.GameTime + ((WaitForSeconds)y).Seconds;
                else if (y is WaitForEndOfFrame)
                {
                    AtEndOfFrame = true;
                    EndOfFrameAfter = EngineHost.InEndOfFrame ? Time.frameCount : Time.frameCount - 1;
                }
                else if (y is AsyncOperation) _operation = (AsyncOperation)y;
                return;
            }
        }

        void Finish()
        {
            Done = true;
            EngineHost.Coroutines.Remove(this);
            Coroutine waiter = _waiter;
            _waiter = null;
            if (waiter != null && !waiter.Done && waiter._child == this)
            {
                waiter._child = null;
                waiter.Advance();
            }
        }
    }
}
