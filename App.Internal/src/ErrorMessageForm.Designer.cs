using global::System.ComponentModel;
using global::System.Drawing;
using global::System.Windows.Forms;

namespace App.Internal
{
	public partial class ErrorMessageForm
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			txtMsg = new TextBox();
			btnClose = new Button();
			SuspendLayout();
			txtMsg.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			txtMsg.Location = new Point(12, 12);
			txtMsg.Multiline = true;
			txtMsg.Name = "txtMsg";
			txtMsg.ReadOnly = true;
			txtMsg.ScrollBars = ScrollBars.Both;
			txtMsg.Size = new Size(453, 303);
			txtMsg.TabIndex = 0;
			btnClose.DialogResult = DialogResult.Cancel;
			btnClose.Location = new Point(388, 322);
			btnClose.Name = "btnClose";
			btnClose.Size = new Size(75, 23);
			btnClose.TabIndex = 1;
			btnClose.Text = "&Close";
			btnClose.UseVisualStyleBackColor = true;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnClose;
			ClientSize = new Size(477, 353);
			Controls.Add(btnClose);
			Controls.Add(txtMsg);
			Name = "ErrMsgForm";
			ShowInTaskbar = false;
			Text = "Contoso Debug Tools";
			ShowIcon = false;
			MaximizeBox = false;
			MinimizeBox = false;
			ResumeLayout(false);
			PerformLayout();
		}

		private TextBox txtMsg;

		private Button btnClose;

		private IContainer components = null;
	}
}
