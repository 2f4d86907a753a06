/*
 * Collects a user's contact details, a message and attached files, checks them, stores the details
 * in the shared settings, and posts everything as one binary payload through SendMessageForm. On
 * load, the fields are filled from saved settings, and a message and file can be preset. Each
 * attached file is kept in lstFiles as an AttachedFile that holds only its path; its bytes are
 * read when Send is pressed. Send runs its checks in a fixed order and stops at the first one that
 * fails. Cancel asks for confirmation whenever any field or the file list has content.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EO.Base;

namespace App.Internal
{
	public class ContactForm : Form
	{
		private string message;
		private string filePath;

		/// <summary>
		/// List item for lstFiles; the list's DisplayMember is "FilePath", so the path is what the
		/// user sees, and FileSize is taken when the file is attached.
		/// </summary>
		private class AttachedFile
		{
			public string FilePath { get; private set; }
			public int FileSize { get; private set; }
			public AttachedFile(string filename, int filesize)
			{
				FilePath = filename;
				FileSize = filesize;
			}
		}

		/// <summary>
		/// The character classes hold only upper-case letters and no IgnoreCase option is set, so
		/// callers must upper-case the text before matching.
		/// </summary>
		private static Regex reEmail = new Regex(@"\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,6}\b", RegexOptions.Compiled);

		private Label lbl1;
		private TextBox txtEmail;
		private Label label2;
		private TextBox txtEmail2;
		private Label label3;
		private TextBox txtName;
		private Label label4;
		private TextBox txtPhone;
		private Label label5;
		private TextBox txtOrderNo;
		private Label label6;
		private TextBox txtMsg;
		private Label label7;
		private ListBox lstFiles;
		private Button btnAddFile;
		private Button btnRemoveFile;
		private Button btnSend;
		private Button btnCancel;
		private TextBox txtSubject;
		private Label label8;
		private OpenFileDialog dlgOpenFile;
		private System.ComponentModel.IContainer components = null;

		private ContactForm(string message, string filePath)
		{
			InitializeComponent();
			this.message = message;
			this.filePath = filePath;
		}
		/// <summary>
		/// Opens the form modally and disposes it once it closes; message and filePath may each be
		/// null, which leaves the message box empty or attaches nothing.
		/// </summary>
		public static void ShowContactForm(IWin32Window window, string message, string filePath)
		{
			using (var dlg = new ContactForm(message, filePath))
				dlg.ShowDialog(window);
		}

		/// <summary>
		/// Runs on the form's Load event, after InitializeComponent has created the controls, so
		/// the text boxes exist here.
		/// </summary>
		private void _OnLoad(object sender, EventArgs e)
		{
			txtEmail.Text = MainForm.settings.Contact.Email;
			// The saved address fills both boxes so the confirmation check passes for it.
			txtEmail2.Text = MainForm.settings.Contact.Email;
			txtName.Text = MainForm.settings.Contact.Name;
			txtPhone.Text = MainForm.settings.Contact.PhoneNumber;
			txtOrderNo.Text = MainForm.settings.Contact.OrderNumber;

			if (null != message) txtMsg.Text = message;

			if (null != filePath)
			{
				try
				{
					// A preset file that cannot be read shows an error, but the form still opens
					// with the other fields filled.
					_AddFile(filePath);
				}
				catch (Exception ex)
				{
					_ShowError(ex.Message);
				}
			}
		}

		private static bool _IsValidEmail(string email)
		{
			if (string.IsNullOrEmpty(email))
				return false;
			else
				return reEmail.Match(email.ToUpper()).Success;
		}

		private void _ShowError(string msg)
		{
			MessageBox.Show(this, msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		/// <summary>
		/// Each failed check shows its message, moves focus to the field at fault and returns
		/// before anything is saved or sent.
		/// </summary>
		private void _OnSend(object sender, EventArgs e)
		{
			if (!_IsValidEmail(txtEmail.Text))
			{
				_ShowError("Please enter a valid email address.");
				txtEmail.Focus();
				return;
			}
			// Ordinal comparison, so addresses differing only in letter case do not match.
			if (txtEmail.Text != txtEmail2.Text)
			{
				_ShowError("Email addresses do not match.");
				txtEmail2.Focus();
				return;
			}
			// Only empty text fails here; a name made of spaces passes.
			if (string.IsNullOrEmpty(txtName.Text))
			{
				_ShowError("Please enter your name.");
				txtName.Focus();
				return;
			}
			if (string.IsNullOrEmpty(txtSubject.Text))
			{
				_ShowError("Please enter a subject.");
				txtSubject.Focus();
				return;
			}

			// This call is outside the try, so an exception here is not shown by _ShowError.
			SettingsLock.Run(new VELTELIX.Base.Action(_SaveSettings));
			try
			{
				// BinaryWriter writes each string with a 7-bit encoded length prefix and UTF-8
				// text, and each int as four little-endian bytes.
				MemoryStream stream = new MemoryStream();
				BinaryWriter w = new BinaryWriter(stream);
				// Field order and types define the posted payload: a leading int 1,
				// length-prefixed strings, a count, then name, byte length and bytes per file.
				w.Write(1);
				w.Write(txtEmail.Text);
				// A subject of "Crash" is sent as "Crash (Debug Tools)".
				w.Write(txtSubject.Text + " (Debug Tools)");
				w.Write(txtName.Text);
				w.Write(txtPhone.Text);
				w.Write(txtOrderNo.Text);
				w.Write(txtMsg.Text);
				int nAttachments = lstFiles.Items.Count;
				w.Write(nAttachments);
				for (int i = 0; i < nAttachments; i++)
				{
					string filename = ((AttachedFile)lstFiles.Items[i]).FilePath;
					// Files are read at send time, so a file moved or deleted since attaching
					// throws and nothing is sent.
					byte[] data = System.IO.File.ReadAllBytes(filename);
					// Only the file name is sent, not its directory.
					w.Write(System.IO.Path.GetFileName(filename));
					// The byte count comes before the bytes, so a reader knows where each file
					// ends and the next name begins.
					w.Write(data.Length);
					w.Write(data);
				}
				// Ensures every written byte is in the MemoryStream before ToArray copies it.
				w.Flush();
				// SendMessage returns null when the user cancels and throws when the post fails;
				// the catch below shows that exception's message.
				string ret = SendMessageForm.SendMessage(this, "https://api.vendor.example/CRM/Contact", stream.ToArray());
				// Success is only the exact reply "OK" with its quotes; a null reply leaves the
				// form open with no message.
				bool ok = ret == "\"OK\"";
				if (ok)
				{
					MessageBox.Show(this, "The message was sucessfully sent. Please check your email for further instructions.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					Close();
				}
				else if (null != ret)
				{
					// Any other reply from the server is shown word for word as the error text.
					_ShowError(ret);
				}
			}
			catch (Exception ex)
			{
				_ShowError(ex.Message);
			}
		}

		/// <summary>
		/// Runs inside SettingsLock.Run; the subject, the message and the confirmation box are
		/// never saved.
		/// </summary>
		private void _SaveSettings()
		{
			MainForm.settings.Contact.Email = txtEmail.Text;
			MainForm.settings.Contact.Name = txtName.Text;
			MainForm.settings.Contact.PhoneNumber = txtPhone.Text;
			MainForm.settings.Contact.OrderNumber = txtOrderNo.Text;
			MainForm.settings.Save();
		}
		private void _OnCancel(object sender, EventArgs e)
		{
			// Values loaded from settings count as content, so with saved details the question
			// appears even when the user has typed nothing.
			bool formDirty = !string.IsNullOrEmpty(txtEmail.Text)
							 || !string.IsNullOrEmpty(txtEmail2.Text)
							 || !string.IsNullOrEmpty(txtName.Text)
							 || !string.IsNullOrEmpty(txtPhone.Text)
							 || !string.IsNullOrEmpty(txtOrderNo.Text)
							 || !string.IsNullOrEmpty(txtSubject.Text)
							 || !string.IsNullOrEmpty(txtMsg.Text)
							 || lstFiles.Items.Count > 0;
			// A form with nothing entered closes without asking.
			bool no = formDirty ? MessageBox.Show(this, "Are you sure you wish to cancel?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes : true;
			if (!no)
			{
				// The Cancel button's DialogResult would close the modal dialog after this
				// handler; resetting it to None keeps the form open.
				DialogResult = DialogResult.None;
				return;
			}
			Close();
		}

		private void _AddFile(string filename)
		{
			var fi = new System.IO.FileInfo(filename);
			// Length throws for a missing file; both callers catch it and show the message.
			lstFiles.Items.Add(new AttachedFile(filename, (int)fi.Length));
		}
		/// <summary>
		/// A cancelled file dialog leaves the list unchanged.
		/// </summary>
		private void _OnAddFile(object sender, EventArgs e)
		{
			bool ok = dlgOpenFile.ShowDialog(this) == System.Windows.Forms.DialogResult.OK;
			if (!ok) return;

			try
			{
				var filename = dlgOpenFile.FileName;
				_AddFile(filename);
			}
			catch (Exception ex)
			{
				_ShowError(ex.Message);
			}
		}

		private void _OnSelectFile(object sender, EventArgs e)
		{
			// Keeps Remove File enabled only while a row is selected; it starts disabled in
			// InitializeComponent.
			btnRemoveFile.Enabled = lstFiles.SelectedIndex >= 0;
		}

		private void _OnRemoveFile(object sender, EventArgs e)
		{
			bool valid = lstFiles.SelectedIndex >= 0;
			if (!valid) return;

			lstFiles.Items.RemoveAt(lstFiles.SelectedIndex);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer code

		/// <summary>
		/// Pressing Escape triggers btnCancel through CancelButton and therefore runs _OnCancel;
		/// TabIndex 10 and 11 put Subject after Order Number in the tab order.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactForm));
			lbl1 = new System.Windows.Forms.Label();
			txtEmail = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			txtEmail2 = new System.Windows.Forms.TextBox();
			label3 = new System.Windows.Forms.Label();
			txtName = new System.Windows.Forms.TextBox();
			label4 = new System.Windows.Forms.Label();
			txtPhone = new System.Windows.Forms.TextBox();
			label5 = new System.Windows.Forms.Label();
			txtOrderNo = new System.Windows.Forms.TextBox();
			label6 = new System.Windows.Forms.Label();
			txtMsg = new System.Windows.Forms.TextBox();
			label7 = new System.Windows.Forms.Label();
			lstFiles = new System.Windows.Forms.ListBox();
			btnAddFile = new System.Windows.Forms.Button();
			btnRemoveFile = new System.Windows.Forms.Button();
			btnSend = new System.Windows.Forms.Button();
			btnCancel = new System.Windows.Forms.Button();
			txtSubject = new System.Windows.Forms.TextBox();
			label8 = new System.Windows.Forms.Label();
			dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
			SuspendLayout();
			// 
			// lbl1
			// 
			lbl1.AutoSize = true;
			lbl1.Location = new System.Drawing.Point(13, 17);
			lbl1.Name = "label1";
			lbl1.Size = new System.Drawing.Size(80, 13);
			lbl1.TabIndex = 0;
			lbl1.Text = "Email Address*:";
			// 
			// txtEmail
			// 
			txtEmail.Location = new System.Drawing.Point(130, 14);
			txtEmail.Name = "txtEmail";
			txtEmail.Size = new System.Drawing.Size(273, 20);
			txtEmail.TabIndex = 1;
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(13, 40);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(118, 13);
			label2.TabIndex = 2;
			label2.Text = "Confirm Email Address*:";
			// 
			// txtEmail2
			// 
			txtEmail2.Location = new System.Drawing.Point(130, 37);
			txtEmail2.Name = "txtEmail2";
			txtEmail2.Size = new System.Drawing.Size(273, 20);
			txtEmail2.TabIndex = 3;
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(13, 63);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(42, 13);
			label3.TabIndex = 4;
			label3.Text = "Name*:";
			// 
			// txtName
			// 
			txtName.Location = new System.Drawing.Point(130, 60);
			txtName.Name = "txtName";
			txtName.Size = new System.Drawing.Size(153, 20);
			txtName.TabIndex = 5;
			// 
			// label4
			// 
			label4.AutoSize = true;
			label4.Location = new System.Drawing.Point(13, 86);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(81, 13);
			label4.TabIndex = 6;
			label4.Text = "Phone Number:";
			// 
			// txtPhone
			// 
			txtPhone.Location = new System.Drawing.Point(130, 83);
			txtPhone.Name = "txtPhone";
			txtPhone.Size = new System.Drawing.Size(153, 20);
			txtPhone.TabIndex = 7;
			// 
			// label5
			// 
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(13, 109);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(76, 13);
			label5.TabIndex = 8;
			label5.Text = "Order Number:";
			// 
			// txtOrderNo
			// 
			txtOrderNo.Location = new System.Drawing.Point(130, 106);
			txtOrderNo.Name = "txtOrderNo";
			txtOrderNo.Size = new System.Drawing.Size(153, 20);
			txtOrderNo.TabIndex = 9;
			// 
			// label6
			// 
			label6.AutoSize = true;
			label6.Location = new System.Drawing.Point(13, 155);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(53, 13);
			label6.TabIndex = 12;
			label6.Text = "Message:";
			// 
			// txtMsg
			// 
			txtMsg.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
			txtMsg.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			txtMsg.Location = new System.Drawing.Point(16, 173);
			txtMsg.Multiline = true;
			txtMsg.Name = "txtMsg";
			txtMsg.ScrollBars = ScrollBars.Both;
			txtMsg.Size = new System.Drawing.Size(679, 143);
			txtMsg.TabIndex = 13;
			// 
			// label7
			// 
			label7.AutoSize = true;
			label7.Location = new System.Drawing.Point(13, 335);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(28, 13);
			label7.TabIndex = 14;
			label7.Text = "Files";
			// 
			// lstFiles
			// 
			lstFiles.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
			lstFiles.FormattingEnabled = true;
			lstFiles.DisplayMember = "FilePath";
			lstFiles.Location = new System.Drawing.Point(16, 352);
			lstFiles.Name = "lstFiles";
			lstFiles.Size = new System.Drawing.Size(679, 95);
			lstFiles.TabIndex = 15;
			lstFiles.SelectedIndexChanged += new System.EventHandler(_OnSelectFile);
			// 
			// btnAddFile
			// 
			btnAddFile.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Right))));
			btnAddFile.Location = new System.Drawing.Point(375, 453);
			btnAddFile.Name = "btnAddFile";
			btnAddFile.Size = new System.Drawing.Size(75, 23);
			btnAddFile.TabIndex = 16;
			btnAddFile.Text = "&Attach File";
			btnAddFile.UseVisualStyleBackColor = true;
			btnAddFile.Click += new System.EventHandler(_OnAddFile);
			// 
			// btnRemoveFile
			// 
			btnRemoveFile.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Right))));
			btnRemoveFile.Enabled = false;
			btnRemoveFile.Location = new System.Drawing.Point(456, 453);
			btnRemoveFile.Name = "btnRemoveFile";
			btnRemoveFile.Size = new System.Drawing.Size(75, 23);
			btnRemoveFile.TabIndex = 17;
			btnRemoveFile.Text = "&Remove File";
			btnRemoveFile.UseVisualStyleBackColor = true;
			btnRemoveFile.Click += new System.EventHandler(_OnRemoveFile);
			// 
			// btnSend
			// 
			btnSend.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Right))));
			btnSend.Location = new System.Drawing.Point(537, 453);
			btnSend.Name = "btnSend";
			btnSend.Size = new System.Drawing.Size(75, 23);
			btnSend.TabIndex = 18;
			btnSend.Text = "&Send";
			btnSend.UseVisualStyleBackColor = true;
			btnSend.Click += new System.EventHandler(_OnSend);
			// 
			// btnCancel
			// 
			btnCancel.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Right))));
			btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(620, 453);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(75, 23);
			btnCancel.TabIndex = 19;
			btnCancel.Text = "&Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new System.EventHandler(_OnCancel);
			// 
			// txtSubject
			// 
			txtSubject.Location = new System.Drawing.Point(130, 129);
			txtSubject.Name = "txtSubject";
			txtSubject.Size = new System.Drawing.Size(563, 20);
			txtSubject.TabIndex = 11;
			// 
			// label8
			// 
			label8.AutoSize = true;
			label8.Location = new System.Drawing.Point(13, 132);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(50, 13);
			label8.TabIndex = 10;
			label8.Text = "Subject*:";
			// 
			// dlgOpenFile
			// 
			dlgOpenFile.Filter = "Image Files|*.bmp;*.png;*.jpg|Text Files|*.txt|Zip Files|*.zip|EO Debug Data Files|*.eoddf";
			// 
			// ContactForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(706, 488);
			Controls.Add(txtSubject);
			Controls.Add(label8);
			Controls.Add(btnCancel);
			Controls.Add(btnSend);
			Controls.Add(btnRemoveFile);
			Controls.Add(btnAddFile);
			Controls.Add(lstFiles);
			Controls.Add(label7);
			Controls.Add(txtMsg);
			Controls.Add(label6);
			Controls.Add(txtOrderNo);
			Controls.Add(label5);
			Controls.Add(txtPhone);
			Controls.Add(label4);
			Controls.Add(txtName);
			Controls.Add(label3);
			Controls.Add(txtEmail2);
			Controls.Add(label2);
			Controls.Add(txtEmail);
			Controls.Add(lbl1);
			Icon = ((Icon)(resources.GetObject("$this.Icon")));
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ContactForm";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "Contact Us";
			Load += new System.EventHandler(_OnLoad);
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
	}
}
