namespace App.Internal;

using System;
using System.Drawing;
using System.Windows.Forms;

internal partial class CountdownAlertForm
{
	/// <summary>
	/// Clicking the message pauses the countdown, and clicking it again resumes it.
	/// </summary>
	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		lblMessage = new Label();
		btnOK = new Button();
		btnCancel = new Button();
		timer = new Timer(components);
		SuspendLayout();
		lblMessage.Location = new Point(12, 9);
		lblMessage.Name = "lblMessage";
		lblMessage.Size = new Size(360, 48);
		lblMessage.Click += delegate { paused = !paused; UpdateMessage(); };
		btnOK.DialogResult = DialogResult.OK;
		btnOK.Location = new Point(216, 64);
		btnOK.Name = "btnOK";
		btnOK.Size = new Size(75, 23);
		btnOK.Text = "&OK";
		btnCancel.DialogResult = DialogResult.Cancel;
		btnCancel.Location = new Point(297, 64);
		btnCancel.Name = "btnCancel";
		btnCancel.Size = new Size(75, 23);
		btnCancel.Text = "&Cancel";
		timer.Enabled = true;
		timer.Interval = 1000;
		timer.Tick += new EventHandler(timer_Tick);
		AcceptButton = btnOK;
		CancelButton = btnCancel;
		ClientSize = new Size(384, 99);
		Controls.Add(lblMessage);
		Controls.Add(btnOK);
		Controls.Add(btnCancel);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "CountdownAlertForm";
		StartPosition = FormStartPosition.CenterParent;
		TopMost = true;
		ResumeLayout(false);
	}
}
