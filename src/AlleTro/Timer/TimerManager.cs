/*
 * Keeps a list of countdown timers, each paired with the component that owns it, and advances them
 * by the frame's delta only while GameController reports the player running. Awake stores the
 * instance in a static field, so Instance is null until a TimerManager has awoken.
 * RemoveAllTimersFrom cancels an owner's timers by reference.
 */
using AlleTro.Timer;
using System.Collections.Generic;
using UnityEngine;

namespace AlleTro.Timer
{
    public class TimerManager : MonoBehaviour
    {
        private static TimerManager instance;
        private List<KeyValuePair<Component, Timer>> timers = new List<KeyValuePair<Component, Timer>>();

        public static TimerManager Instance { get { return TimerManager.instance; } }

        public void AddTimer(float timeOut, TimeOutEventHandler timeOutCallback, Component timerOwner, bool periodic = false)
        {
            this.timers.Add(new KeyValuePair<Component, Timer>(timerOwner, new Timer(timeOut, timeOutCallback, periodic)));
        }

        public void RemoveAllTimersFrom(Component owner)
        {
            this.timers.RemoveAll(pair => pair.Key == owner);
        }

        void Awake()
        {
            TimerManager.instance = this;
        }

        void Update()
        {
            if (GameController.Instance.PlayerIsRunning())
                this.updateAllTimers();
        }

        void LateUpdate()
        {
            // Expired one-shot timers are removed after Update; a periodic timer is never out of date.
            this.timers.RemoveAll(pair => pair.Value.TimerOutOfDate);
        }

        void updateAllTimers()
        {
            // Count is read on every pass, so a timer added by a callback during this loop is also
            // updated in the same frame.
            for (int i = 0; i < this.timers.Count; i++)
                this.timers[i].Value.UpdateTimer(Time.deltaTime);
        }
    }
}
