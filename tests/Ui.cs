using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
  // Answers the modal dialogs that a job opens on this thread: each open form whose type name is
  // in the list gets `answer` run on it; message boxes are recorded (caption: text) and closed.
  sealed class Ui : IDisposable
  {
    public readonly List<string> Messages = new List<string>();
    readonly Timer timer = new Timer { Interval = 200 };

    public Ui(Func<Form, bool> answer = null)
    {
      timer.Tick += delegate
      {
        foreach (Form form in new List<Form>(OpenForms()))
        {
          if (form.GetType().Name == "MessageBoxForm")
          {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            Messages.Add(form.Text + ": " + text?.GetValue(form));
            form.Close();
          }
          else if (answer != null && form.Visible && answer(form))
            return;
        }
      };
      timer.Start();
    }

    static IEnumerable<Form> OpenForms()
    {
      foreach (Form form in Application.OpenForms) yield return form;
    }

    public void Dispose() => timer.Dispose();
  }
}
