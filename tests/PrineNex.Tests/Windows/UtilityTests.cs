using System;
using System.Windows.Forms;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Animation;
using PrineNex.Common.Windows.Utils;
using Xunit;

namespace PrineNex.Tests.Windows
{
    [Collection("Windows WinForms")]
    public class UtilityTests
    {
        [ControlsCache(2)]
        public class CountedPanel : Panel
        {
            public static int Created;
            public CountedPanel() { Created++; }
        }

        public UtilityTests()
        {
            IQAppDomain.Register();
        }

        // Job 9: the controls cache makes the first control on request, fills its pool when idle
        // (as many as the attribute says) and hands out pooled controls afterwards.
        [Fact]
        public void ControlsCacheFillsItsPoolWhenIdle()
        {
            IQControlsCache cache = IQControlsCache.Instance;
            cache.Enabled = true;

            Panel first = cache.GetControlFromCache<CountedPanel>();
            Assert.Equal(1, CountedPanel.Created);
            Application.RaiseIdle(EventArgs.Empty);
            Assert.Equal(3, CountedPanel.Created);

            Panel second = cache.GetControlFromCache<CountedPanel>();
            Assert.Equal(3, CountedPanel.Created);
            Assert.NotSame(first, second);
            Application.RaiseIdle(EventArgs.Empty);
            Assert.Equal(4, CountedPanel.Created);
        }

        // Job 9: a label typed in shows its text character by character until it is complete.
        [Fact]
        public void TypeInAnimationCompletesTheText()
        {
            Label label = new Label { Text = "Hello" };
            using (Form form = TestForms.Show(label, 200, 100))
            {
                label.Animate(AnimationEffects.TypeIn);
                Assert.Equal(string.Empty, label.Text);

                DateTime end = DateTime.Now.AddSeconds(5);
                while (label.Text != "Hello" && DateTime.Now < end)
                    Application.DoEvents();

                Assert.Equal("Hello", label.Text);
                Assert.True(ControlScaling.DefaultLinkLabelHeight > 0);
            }
        }
    }
}
