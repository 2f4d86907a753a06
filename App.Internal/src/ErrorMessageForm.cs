/*
 * Shows a message in a modal, read-only, scrollable text dialog that closes with its Close button
 * or Escape.
 */
using global::System.Windows.Forms;

namespace App.Internal
{
	public partial class ErrorMessageForm : Form
	{
		public ErrorMessageForm()
		{
			InitializeComponent();
		}

		public static void ShowMessage(IWin32Window owner, string message)
		{
			// The using block disposes the form after ShowDialog returns, because closing a modal
			// dialog does not dispose it.
			using (ErrorMessageForm form = new ErrorMessageForm())
			{
				form.txtMsg.Text = message;
				form.ShowDialog(owner);
			}
		}
	}
}
