/*
 * Plays a queue of animation callbacks one after another on the thread of a Windows Forms control,
 * driven by a System.Timers.Timer whose Elapsed event is marshalled through Control.Invoke. On
 * each tick the head of ActionQueue is called with a step fraction from 0 to 1 and a last-step
 * flag. After maxSteps + 1 calls the head is removed and the step counter resets. Callbacks are
 * queued first and then Start is called; an empty queue stops the timer.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PrineNex.Common.Threading;
using System.Timers;

namespace PrineNex.Common.Windows.Controls
{
    public class IQAnimationTimer
    {
        public List<AnimationTick> ActionQueue { get { return actionsQueue; } }

        public delegate void AnimationTick(double normalizedStep, bool lastStep);
        private System.Timers.Timer internalTimer = new System.Timers.Timer();
        private List<AnimationTick> actionsQueue = new List<AnimationTick>();
        private readonly object tickLock = new object();

        int maxSteps;
        int currentStep;
        bool animationInProgess = false;

        Control control;

        public IQAnimationTimer (Control invokeControl, int maxSteps, int msPerStep)
	    {
            this.maxSteps = maxSteps;
            internalTimer.Interval = msPerStep;
            internalTimer.Elapsed += internalTimer_Elapsed;

            this.control = invokeControl;
	    }

        public void Start()
        {
            if (animationInProgess)
                return;

            animationInProgess = true;
            internalTimer.AutoReset = true;

            internalTimer.Start();
        }

        void internalTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed can fire again before a tick finishes, so the lock keeps currentStep and the
            // queue head consistent.
            lock (tickLock)
            {
            if (ActionQueue.Count == 0)
            {
                // Entries added after this point play only after Start is called again.
                StopAnimations();
                return;
            }

            var currentAnimation = ActionQueue[0];

            // With maxSteps 4, steps 0 to 4 pass 0, 0.25, 0.5, 0.75 and 1.0, and only step 4
            // passes lastStep true. Step 5 removes the entry instead.
            if (currentStep <= maxSteps)
                control.Invoke(currentAnimation, (double)currentStep / (double)maxSteps, currentStep == maxSteps);
            else
            {
                ActionQueue.RemoveAt(0);
                currentStep = 0;
                // This returns before the increment, so the next tick starts the following
                // callback at step 0 and one tick passes with no call.
                return;
            }

            currentStep++;
            }
        }

        public void StopAnimations()
        {
            internalTimer.Stop();
            internalTimer.AutoReset = false;
            animationInProgess = false;
        }
    }
}
