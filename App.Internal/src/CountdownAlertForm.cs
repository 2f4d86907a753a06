/*
 * Shows a message for a process ID with a countdown that closes the dialog with OK when it runs
 * out. Each unpaused timer tick lowers secondsLeft and rebuilds the label from message,
 * secondsLeft and paused.
 */
namespace App.Internal;

using System;
using System.Windows.Forms;

using System.ComponentModel;

internal partial class CountdownAlertForm : Form
{

	private int processId;

	private int secondsLeft = 30;

	private bool paused;

	private string message;

	private Label lblMessage;

	private Button btnOK;

	private Button btnCancel;

	private Timer timer;

	private IContainer components = null;

	public CountdownAlertForm(int processId, string message)
	{
		this.processId = processId;
		InitializeComponent();
		this.Text = $"RDM Alert(PID = {processId})";
		this.message = message;
		UpdateMessage();
	}

	private void UpdateMessage()
	{
		string text = $"{message} (automatically close in {secondsLeft} seconds)?";
		if (paused)
		{
			text += " (Paused)";
		}
		lblMessage.Text = text;
	}

	private void timer_Tick(object sender, EventArgs e)
	{
		if (paused)
		{
			return;
		}
		secondsLeft--;
		UpdateMessage();
		// Setting DialogResult closes a dialog shown with ShowDialog. Starting from 30, the
		// thirtieth unpaused tick reaches 0 and closes with OK.
		if (secondsLeft == 0)
		{
			DialogResult = DialogResult.OK;
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}
