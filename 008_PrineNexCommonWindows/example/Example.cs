using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Views;

/// <summary>
/// Opens a form of the base views with the wrapped editors (text, date, number, duration,
/// drop-down list, check box), a tab control and a comment panel; a click on "Check" validates
/// the form and shows the outcome in a message dialog.
/// <c>Example.exe --png file.png</c> saves the window as an image and exits.
/// </summary>
public class ExampleForm : IQForm
{
    private IQTextBox _name;

    protected override void InitializeComponent()
    {
        base.InitializeComponent();
        Name = "ExampleForm";
        Text = "PrineNex.Common.Windows example";
        ClientSize = new Size(640, 420);
        _name = new IQTextBox { Name = "txtName", Text = "Bridge repair" };
        _name.Validating += (s, e) =>
        {
            if (_name.Text.Length == 0)
                SetErrorProvider(_name, "A name is required");
            else
                RemoveErrorProvider(_name);
        };
        IQDatePicker start = new IQDatePicker { Name = "dpStart", DateTime = new DateTime(2024, 3, 5) };
        IQNumericEditBox budget = new IQNumericEditBox { Name = "txtBudget", Value = 12500 };
        IQDurationEdit duration = new IQDurationEdit { Name = "duration", WorkingDayHours = 8, Duration = TimeSpan.FromHours(20) };
        IQDropDownList state = new IQDropDownList { Name = "lstState" };
        state.Items.Add("Planned");
        state.Items.Add("Running");
        state.SelectedIndex = 1;
        IQCheckBox urgent = new IQCheckBox { Name = "chkUrgent", Text = "Urgent", Checked = true };
        IQButton check = new IQButton { Name = "btnCheck", Text = "Check" };
        check.Click += (s, e) => IQMessageDialog.Show("Check", IsValid() ? "The form is valid." : "The form has errors.",
            new System.Collections.Generic.List<MessageBoxButton> { new MessageBoxButton { Text = "OK", DialogResult = DialogResult.OK } });

        IQTableLayoutPanel fields = new IQTableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true };
        AddField(fields, "Name", _name);
        AddField(fields, "Start", start);
        AddField(fields, "Budget", budget);
        AddField(fields, "Duration", duration);
        AddField(fields, "State", state);
        AddField(fields, string.Empty, urgent);
        AddField(fields, string.Empty, check);

        IQTab tabs = new IQTab { Name = "tabNotes", Dock = DockStyle.Fill };
        IQCommentPanel comment = new IQCommentPanel { Dock = DockStyle.Fill };
        tabs.TabPages.Add("Comment").Controls.Add(comment);
        tabs.TabPages.Add("History").Controls.Add(new IQLabel { Text = "No changes yet.", Dock = DockStyle.Fill });

        Controls.Add(tabs);
        Controls.Add(fields);
    }

    private static void AddField(TableLayoutPanel fields, string label, Control editor)
    {
        editor.Dock = DockStyle.Fill;
        fields.Controls.Add(new IQLabel { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
        fields.Controls.Add(editor);
    }

    [STAThread]
    public static void Main(string[] args)
    {
        Registry.CurrentUser.CreateSubKey("Software").Close();
        IQAppDomain.Register();
        using (ExampleForm form = new ExampleForm())
        {
            if (args.Length == 2 && args[0] == "--png")
            {
                form.Shown += delegate
                {
                    Application.DoEvents();
                    using (Bitmap image = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                    using (Graphics g = Graphics.FromImage(image))
                    {
                        g.Clear(form.BackColor);
                        Draw(g, form, form);
                        image.Save(args[1], ImageFormat.Png);
                    }
                    Console.WriteLine("saved " + args[1]);
                    form.Close();
                };
            }
            Application.Run(form);
        }
    }

    /// <summary>Draws the visible controls below the parent, each at its place in the form.</summary>
    private static void Draw(Graphics g, Form form, Control parent)
    {
        for (int i = parent.Controls.Count - 1; i >= 0; i--)
        {
            Control control = parent.Controls[i];
            if (!control.Visible || control.Width <= 0 || control.Height <= 0)
                continue;
            using (Bitmap part = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(part, new Rectangle(Point.Empty, part.Size));
                g.DrawImage(part, form.PointToClient(control.PointToScreen(Point.Empty)));
            }
            Draw(g, form, control);
        }
    }
}
