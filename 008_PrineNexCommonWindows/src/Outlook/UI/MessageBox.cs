using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PrineNex.Common.Controls
{
    /// <summary>
    /// Message box with a "don't show again" check box. Once the box was ticked, the message is not
    /// shown any more for that registry key and value name: Show returns the remembered result.
    /// </summary>
    public class MessageBox
    {
        /// <summary>
        /// Shows the message unless it was turned off under HKEY_CURRENT_USER\registryKey, valueName.
        /// Ticking the check box stores dontShowAgainResult there, which later calls return at once.
        /// </summary>
        public DialogResult Show(string registryKey, string valueName, DialogResult dontShowAgainResult, string dontShowAgainText,
                                 string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKey))
            {
                object remembered = key != null ? key.GetValue(valueName) : null;
                if (remembered != null)
                {
                    return (DialogResult)(int)remembered;
                }
            }

            using (var form = new MessageForm(text, caption, buttons, icon, dontShowAgainText))
            {
                DialogResult result = form.ShowDialog();
                if (form.DontShowAgain.Checked)
                {
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryKey))
                    {
                        key.SetValue(valueName, (int)dontShowAgainResult, RegistryValueKind.DWord);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Icon, text, check box and the buttons asked for.
        /// </summary>
        internal class MessageForm : Form
        {
            internal readonly CheckBox DontShowAgain;

            public MessageForm(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, string dontShowAgainText)
            {
                Text = caption;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MinimizeBox = MaximizeBox = false;
                StartPosition = FormStartPosition.CenterParent;
                AutoSize = true;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;

                var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
                var message = new FlowLayoutPanel { AutoSize = true };
                Icon systemIcon = IconOf(icon);
                if (systemIcon != null)
                {
                    message.Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), Size = systemIcon.Size });
                }
                message.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(400, 0) });
                DontShowAgain = new CheckBox { Text = dontShowAgainText, AutoSize = true };
                var buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
                foreach (DialogResult result in ResultsOf(buttons))
                {
                    var button = new Button { Text = result.ToString(), DialogResult = result };
                    buttonPanel.Controls.Add(button);
                    AcceptButton = button;
                }
                layout.Controls.AddRange(new Control[] { message, DontShowAgain, buttonPanel });
                Controls.Add(layout);
            }

            private static Icon IconOf(MessageBoxIcon icon)
            {
                switch (icon)
                {
                    case MessageBoxIcon.Error: return SystemIcons.Error;
                    case MessageBoxIcon.Warning: return SystemIcons.Warning;
                    case MessageBoxIcon.Question: return SystemIcons.Question;
                    case MessageBoxIcon.Information: return SystemIcons.Information;
                    default: return null;
                }
            }

            /// <summary>
            /// Button results, last one first, because the panel lays them out right to left; the last
            /// (OK, Yes, Retry ...) becomes the accept button.
            /// </summary>
            private static DialogResult[] ResultsOf(MessageBoxButtons buttons)
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OKCancel: return new[] { DialogResult.Cancel, DialogResult.OK };
                    case MessageBoxButtons.YesNo: return new[] { DialogResult.No, DialogResult.Yes };
                    case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Cancel, DialogResult.No, DialogResult.Yes };
                    case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Cancel, DialogResult.Retry };
                    case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Ignore, DialogResult.Retry, DialogResult.Abort };
                    default: return new[] { DialogResult.OK };
                }
            }
        }
    }
}
