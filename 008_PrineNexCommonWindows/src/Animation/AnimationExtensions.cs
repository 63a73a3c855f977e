namespace PrineNex.Common.Windows.Animation
{
    using PrineNex.Common.Threading;
    using System.Drawing;
    using System.Windows.Forms;

    public static class AnimationExtensions
    {
        /// <summary>
        /// The method adds effect support to a form as an extention.
        /// </summary>
        /// <param name="dialog">A dialog object which will receive the effect.</param>
        /// <param name="effect">The effect being passed.</param>
        public static void Animate(this Form dialog, AnimationEffects effect)
        {
            switch (effect)
            {
                case AnimationEffects.FadeIn:
                    FadeIn(dialog);
                    break;
            }
        }

        /// <summary>
        /// Labels support FadeIn and TypeIn; any other value is ignored.
        /// </summary>
        public static void Animate(this Label label, AnimationEffects effect)
        {
            switch (effect)
            {
                case AnimationEffects.FadeIn:
                    FadeIn(label);
                    break;
                case AnimationEffects.TypeIn:
                    TypeIn(label);
                    break;
            }
        }

        #region Form Effects

        /// <summary>
        /// This method applies the fade in effect to a form which is being passed.
        /// </summary>
        /// <param name="dialog">A dialog object which receives the effect.</param>
        private static void FadeIn(Form dialog)
        {
            // Opacity is zeroed before Load so the form never appears at full opacity before the
            // fade starts.
            dialog.Opacity = 0; // fade in (make things visible)

            // The timer starts only on Load, so the fade begins once the form is being shown.
            dialog.Load += (sender, e) =>
            {
                double opacity = 0;
                var timer = new Timer();
                timer.Interval = 15;

                timer.Tick += (s, args) =>
                {
                    IQAppDomain.Invoke(() =>
                    {
                        // At 0.02 per 15 ms tick the fade takes about 50 ticks, roughly 750 ms, or
                        // longer at coarse timer resolution.
                        opacity += 0.02;
                        dialog.Opacity = opacity;

                        // Repeated 0.02 additions may not land exactly on 1, so the value is
                        // clamped to 1 before stopping.
                        if (opacity >= 1)
                        {
                            dialog.Opacity = 1;
                            timer.Stop();
                            timer.Dispose();
                        }
                    });
                };

                timer.Start();
            };
        }

        #endregion

        #region Label Effects

        /// <summary>
        /// This method applies the type in effect to a label which is being passed.
        /// </summary>
        /// <param name="label">A label object which receives the effect.</param>
        private static void TypeIn(Label label)
        {
            string originalLabelText = label.Text;
            // Null or empty text has nothing to type, so no timer is created.
            if (string.IsNullOrEmpty(originalLabelText))
            {
                return;
            }

            label.Text = string.Empty;

            int charCount = 0;

            var timer = new Timer();
            timer.Interval = 15;

            // Adds one character per 15 ms tick; for example, 20 characters take about 300 ms.
            timer.Tick += (s, args) =>
            {
                IQAppDomain.Invoke(() => 
                {
                    label.Text += originalLabelText[charCount];
                    charCount++;

                    // Stops as soon as the last character is added, so charCount never indexes
                    // past the end.
                    if (charCount >= originalLabelText.Length)
                    {
                        timer.Stop();
                        timer.Dispose();
                    }
                });
            };

            timer.Start();
        }

        /// <summary>
        /// This method applies the fade in effect to a  label which is being passed.
        /// </summary>
        /// <param name="label">A label object which receives the effect.</param>
        private static void FadeIn(Label label)
        {
            Color originalLabelColor = label.ForeColor;
            // The text starts in the parent's back colour, so it is invisible before the fade; a
            // parent is required.
            label.ForeColor = label.Parent.BackColor;

            var timer = new Timer();
            timer.Interval = 15;

            timer.Tick += (s, args) =>
            {
                IQAppDomain.Invoke(() => 
                {
                    // Each channel moves one unit per tick, so the fade can take up to 255 ticks,
                    // about 3.8 s.
                    label.ForeColor = Color.FromArgb(StepTowards(label.ForeColor.R, originalLabelColor.R), StepTowards(label.ForeColor.G, originalLabelColor.G), StepTowards(label.ForeColor.B, originalLabelColor.B));

                    if (label.ForeColor.ToArgb() == originalLabelColor.ToArgb())
                    {
                        timer.Stop();
                        timer.Dispose();
                    }
                });
            };

            timer.Start();
        }

        /// <summary>
        /// Moves current one step toward target and never overshoots; equal values are returned
        /// unchanged.
        /// </summary>
        private static int StepTowards(int current, int target)
        {
            if (current < target)
            {
                return current + 1;
            }

            if (current > target)
            {
                return current - 1;
            }

            return current;
        }

        #endregion
    }
}
