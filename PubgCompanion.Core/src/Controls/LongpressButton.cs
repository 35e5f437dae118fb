using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
    public class LongpressButton : Button
    {
        /// <summary>
        /// Captured when the button is constructed so the command and the scale changes run on that
        /// context, not on the background task; falls back to a plain context when none is current.
        /// </summary>
        SynchronizationContext _context = SynchronizationContext.Current ?? new SynchronizationContext();
        /// <summary>
        /// Starts true so that the flip at press start turns the repeat loop on.
        /// </summary>
        bool _cancelAsync = true;
        bool _zoom = false;
        /// <summary>
        /// Counts the presses, so a repeat loop ends once a newer press has begun.
        /// </summary>
        int _press;

        public event EventHandler PressStarted;
        public event EventHandler PressEnded;

        public void OnPressStarted()
        {
            PressStarted?.Invoke(this, EventArgs.Empty);
            
            // Flipped rather than set, so a press start without a matching end turns the loop off
            // again.
            _cancelAsync = !_cancelAsync;
            var press = ++_press;
            new Task(async () =>
            {
                // Checked inside the task so a release before the task runs does nothing.
                if (_cancelAsync || Command == null)
                {
                    return;
                }

                // The first repeat fires half a second after the press.
                var waitTime = 500;

                while (!_cancelAsync && press == _press)
                {
                    await Task.Delay(waitTime);
                    // A release or a newer press during the delay ends this loop without a repeat.
                    if (!_cancelAsync && press == _press && Command.CanExecute(CommandParameter))
                    {
                        // Send blocks until the command has run, so a slow command also slows the
                        // repeats.
                        _context.Send(
                        obj =>
                        {
                            Command.Execute(CommandParameter);
                        },
                        null);
                    }
                    // Delays go 500, 250, 125, 62, 31 ms, then stay at 31 because the halving
                    // stops at 50 or below.
                    if (waitTime > 50) waitTime /= 2;
                }
            }).Start();

            _zoom = true;
            new Task(async () =>
            {
                // Grows in 0.025 steps every 50 ms up to about 1.1, and stops early once the press
                // ends.
                while (_zoom && Scale < 1.1)
                {
                    _context.Send(obj => Scale += 0.025, null);
                    await Task.Delay(50);
                }
            }).Start();
        }

        public void OnPressEnded()
        {
            //reset
            _cancelAsync = true;

            PressEnded?.Invoke(this, EventArgs.Empty);
            // Clearing the flag stops the grow loop, and the shrink loop stops if a new press sets
            // it again.
            _zoom = false;
            new Task(async () =>
            {
                // Can stop slightly below 1 because of rounding in the 0.025 steps.
                while (!_zoom && Scale > 1d)
                {
                    _context.Send(obj => Scale -= 0.025, null);
                    await Task.Delay(50);
                }
            }).Start();
        }
    }
}
