// Stand-in for Unity's coroutine types: Coroutine, the yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator Routine;
        internal string methodName;
        internal object waitingOn;
        internal float resumeAt;
        internal int lastFrame = -1;
        internal bool stopped, finished;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal Action onActivate;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        /// <summary>
        /// Complete ignores allowSceneActivation; Unity holds such a scene load at 0.9 progress.
        /// </summary>
        internal void Complete()
        {
            if (isDone) return;
            onActivate?.Invoke();
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
