using AlleTro.Timer;
using UnityEngine;

namespace AlleTro.Timer
{
    /// <summary>
    /// Counts up time passed by the caller and invokes the callback once it reaches timeOut. A
    /// periodic timer subtracts timeOut after each firing and keeps the leftover.
    /// </summary>
    internal class Timer
    {
        private TimeOutEventHandler timeOutCallback;
        private float timeOut;
        private float timePassedSinceTimerStart;
        private bool isPeriodic;

        internal Timer(float timeOut, TimeOutEventHandler timeOutCallback, bool isPeriodic)
        {
            this.timeOut = timeOut;
            this.timeOutCallback = timeOutCallback;
            this.isPeriodic = isPeriodic;
        }

        internal void UpdateTimer(float deltaTime)
        {
            // One-shot timers stop once they have fired.
            if (this.TimerOutOfDate)
                return;

            this.timePassedSinceTimerStart += deltaTime;

            // A large deltaTime fires at most once per update, even when several periods have
            // passed; a periodic timer catches up over the next updates.
            if (this.timePassedSinceTimerStart >= this.timeOut)
                this.onTimeOut();
        }

        internal bool TimerOutOfDate { get { return !this.isPeriodic && this.timePassedSinceTimerStart >= this.timeOut; } }

        private void onTimeOut()
        {
            this.timeOutCallback();
            if (this.isPeriodic)
                this.timePassedSinceTimerStart -= this.timeOut;
        }
    }
}
