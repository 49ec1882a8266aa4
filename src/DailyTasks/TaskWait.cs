/*
 * Shows a countdown text built from a format string and a target time, redrawn about once a second
 * while active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DailyTasks
{
    public class TaskWait : MonoBehaviour
    {
        [SerializeField] private Text desc;

        private System.DateTime _nextTime;
        private string _message;
        private float _nextTick;

        public void Show(string desc, System.DateTime nextTime)
        {
            _message = desc;
            _nextTime = nextTime;
            Tick();
            SetMessage();
        }

        /// <summary>
        /// Refreshes only when Time.time reaches the scheduled tick, so the text updates at most
        /// once per second.
        /// </summary>
        public void Update()
        {
            if(_nextTick > Time.time)
                return;

            Tick();
            SetMessage();
        }

        void SetMessage()
        {
            desc.text = string.Format(_message, TasksKeeper.GetTimeLeft(_nextTime));
        }

        void Tick()
        {
            _nextTick = Time.time + 1.0f;
        }
    }
}
