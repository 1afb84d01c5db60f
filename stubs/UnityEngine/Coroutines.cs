/*
 * Stand-in for coroutines and their yield instructions. StartCoroutine runs the first step at once;
 * a yielded IEnumerator runs nested at once; WaitForSeconds, WaitForEndOfFrame, AsyncOperation and
 * Coroutine wait; anything else (null included) waits one frame. A coroutine stops when its owner
 * is destroyed or deactivated, or by StopCoroutine.
 */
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
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        private object wait;
        private int waitFrame;
        private float waitUntil;
        private int endOfFrameTarget;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFramePhase)
        {
            if (wait is WaitForEndOfFrame) return endOfFramePhase && World.FrameCount >= endOfFrameTarget;
            if (endOfFramePhase || World.FrameCount <= waitFrame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return World.Now >= waitUntil;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    stack.Clear();
                    break;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = top.Current;
                waitFrame = World.FrameCount;
                if (wait is WaitForSeconds w) waitUntil = World.Now + w.seconds;
                endOfFrameTarget = World.InEndOfFrame ? World.FrameCount + 1 : World.FrameCount;
                return;
            }
            done = true;
        }
    }
}
