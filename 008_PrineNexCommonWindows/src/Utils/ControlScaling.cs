/*
 * Measures the current UI scaling once by laying out a throwaway container that auto-scales by
 * font and holds an autosized link label. It caches the width and height factors against a 6 by 13
 * baseline, along with the label's height. Reading any of the three properties while its value is
 * still -1 computes all three.
 */
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Utils
{
    public class ControlScaling
    {
        /// <summary>
        /// -1 marks a value that has not been computed yet.
        /// </summary>
        private static int _defaultLinkLabelHeight = -1;

        private static float _scaleFactorHeight = -1f;

        private static float _scaleFactorWidth = -1f;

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
                if (_scaleFactorHeight == -1f)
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
                if (_scaleFactorWidth == -1f)
                {
                    ComputeStaticValues();
                }

                return _scaleFactorWidth;
            }
        }

        private static void ComputeStaticValues()
        {
            ContainerControl containerControl = new ContainerControl();
            LinkLabel linkLabel = new LinkLabel();
            containerControl.SuspendLayout();
            // The label is one character, always underlined, autosized and without margin, so its
            // Height is one line of link text at the current font.
            linkLabel.Text = "t";
            linkLabel.LinkBehavior = LinkBehavior.AlwaysUnderline;
            linkLabel.AutoSize = true;
            linkLabel.Margin = new Padding(0);
            containerControl.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            containerControl.AutoScaleMode = AutoScaleMode.Font;
            containerControl.Controls.Add(linkLabel);
            containerControl.ResumeLayout(false);
            // Each factor divides the resulting dimension by the baseline it was set to.
            // Dimensions of 7 by 15 would give 1.1667 and 1.1538, while an unchanged 6 by 13 gives
            // 1 for both.
            _scaleFactorWidth = containerControl.AutoScaleDimensions.Width / 6f;
            _scaleFactorHeight = containerControl.AutoScaleDimensions.Height / 13f;
            _defaultLinkLabelHeight = linkLabel.Height;
        }
    }
}
