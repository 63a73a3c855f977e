/*
 * Measures, on first use, how a form's auto-scale dimensions compare with a 6 by 13 baseline, and
 * how tall an auto-sized link label is, then caches all three values in static fields. Each
 * property runs the same measurement, so the first read of any one property fills all three
 * fields.
 */
using System.Windows.Forms;

namespace PrineNex.Common.Controls
{
    public class ControlHelper
    {
        #region Private Variable Declarations

        /// <summary>
        /// The value -1 means the height has not been measured yet. The getter measures again
        /// whenever the field still holds it.
        /// </summary>
        private static int _defaultLinkLabelHeight = -1;

        private static float _scaleFactorHeight = -1;

        private static float _scaleFactorWidth = -1;

        #endregion Private Variable Declarations

        #region Public Properties

        public static int DefaultLinkLabelHeight
        {
            get
            {
                if (_defaultLinkLabelHeight == -1)
                {
                    ComputeStaticValues();
                }
                return _defaultLinkLabelHeight;
            }
        }

        public static float ScaleFactorHeight
        {
            get
            {
                if (_scaleFactorHeight == -1)
                {
                    ComputeStaticValues();
                }
                return _scaleFactorHeight;
            }
        }

        public static float ScaleFactorWidth
        {
            get
            {
                if (_scaleFactorWidth == -1)
                {
                    ComputeStaticValues();
                }
                return _scaleFactorWidth;
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Builds a temporary container that is never shown, holding a one-character link label
        /// with zero margin, so the label's auto-sized height is the label alone.
        /// </summary>
        private static void ComputeStaticValues()
        {
            ContainerControl tempParent = new ContainerControl();
            LinkLabel tempLabel = new LinkLabel();

            tempParent.SuspendLayout();

            tempLabel.Text = "t";
            tempLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            tempLabel.AutoSize = true;
            tempLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);

            tempParent.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            tempParent.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            tempParent.Controls.Add(tempLabel);
            // Passing false resumes layout without forcing an immediate layout pass.
            tempParent.ResumeLayout(false);

            //Save off the scaling factors and hight of link labels.
            _scaleFactorWidth = tempParent.AutoScaleDimensions.Width / 6.0F;
            // Both ratios divide by the 6 and 13 set above. Dimensions of 12 by 26 would give 2.0
            // for both, and matching dimensions give 1.0.
            _scaleFactorHeight = tempParent.AutoScaleDimensions.Height / 13.0F;
            _defaultLinkLabelHeight = tempLabel.Height;
        }

        #endregion Private Methods
    }
}
