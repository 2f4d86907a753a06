using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
  // Answers the modal dialogs that a job opens on this thread. Message boxes are recorded
  // ("caption: text") and closed, or answered Yes while Yes is set; every other form is handed to
  // `answer` once, which posts its clicks with Later so that nested dialogs get answered too.
  sealed class Ui : IDisposable
  {
    public readonly List<string> Messages = new List<string>();
    public bool Yes;
    readonly HashSet<Form> seen = new HashSet<Form>();
    readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };

    public Ui(Action<Form> answer = null)
    {
      timer.Tick += delegate
      {
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
        {
          if (!form.Visible || !form.Modal || !seen.Add(form)) continue;
          if (form.GetType().Name == "MessageBoxForm")
          {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            Messages.Add(form.Text + ": " + text?.GetValue(form));
            Button yes = Find<Button>(form, "Yes");
            if (Yes && yes != null) yes.PerformClick(); else form.Close();
          }
          else answer?.Invoke(form);
        }
      };
      timer.Start();
    }

    public static void Later(Control control, Action action) => control.BeginInvoke(action);

    public static T Find<T>(Control root, string text = null) where T : Control =>
      All(root).OfType<T>().FirstOrDefault(c => text == null || c.Name == text || c.Text.Replace("&", "") == text);

    static IEnumerable<Control> All(Control root) =>
      root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    // Fills the file name of a save dialog and saves.
    public static void SaveAs(Form dialog, string path) => Later(dialog, delegate
    {
      All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
      Find<Button>(dialog, "Save").PerformClick();
    });

    public static void Until(Func<bool> done, int seconds = 20)
    {
      for (DateTime end = DateTime.Now.AddSeconds(seconds); !done() && DateTime.Now < end; Thread.Sleep(20))
        Application.DoEvents();
      Assert(done());
    }

    static void Assert(bool condition) => Xunit.Assert.True(condition, "timed out");

    public void Dispose() => timer.Dispose();
  }
}
