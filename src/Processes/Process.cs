/*
 * Start passes Run to one runner MonoBehaviour shared by all processes through a static field,
 * created on the first Start and marked to survive scene loads. Run yields the subclass's
 * ProcessFunc, so that nested enumerator runs to its end first; only then is Progress set to 1 and
 * IsFinished made true. Subclasses report partial progress with ChangeProgress, and calling Start
 * again runs ProcessFunc again on the same object.
 */
using System.Collections;
using UnityEngine;

namespace Daltavio.Processes
{
    // A job that runs as a coroutine on a hidden runner and reports its progress.
    public abstract class Process
    {
        private static ProcessRunner s_Runner;
        private bool m_IsFinished;

        public string Name { get; }
        public float Progress { get; private set; }

        protected Process(string name)
        {
            Name = name;
        }

        public void Start()
        {
            if (s_Runner == null)
            {
                var gameObject = new GameObject(typeof(ProcessRunner).ToString());
                Object.DontDestroyOnLoad(gameObject);
                s_Runner = gameObject.AddComponent<ProcessRunner>();
            }

            s_Runner.StartCoroutine(Run());
        }

        public bool IsFinished()
        {
            return m_IsFinished;
        }

        protected void ChangeProgress(float progress)
        {
            Progress = progress;
        }

        protected abstract IEnumerator ProcessFunc();

        private IEnumerator Run()
        {
            yield return ProcessFunc();
            ChangeProgress(1f);
            m_IsFinished = true;
        }

        private class ProcessRunner : MonoBehaviour
        {
        }
    }
}
