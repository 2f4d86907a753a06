/*
 * Dialog that asks for a session name and returns it trimmed, or null when cancelled. The OK
 * handler rejects blank or whitespace-only input with a message box and keeps the dialog open.
 * Only non-blank input sets DialogResult to OK, which closes the form.
 */
using System;
using System.Windows.Forms;

using System.ComponentModel;
using System.Drawing;

namespace App.Internal;

public class SessionNameForm : Form
{
    private Label label1;

    private TextBox txtName;

    private Button btnOK;

    private Button btnCancel;

    private IContainer components = null;

    public SessionNameForm()
    {
        InitializeComponent();
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
        if (txtName.Text.Trim() == string.Empty)
        {
            MessageBox.Show(this, "Session name is required.", Text);
            return;
        }

        DialogResult = DialogResult.OK;
    }

    public static string ShowSessionNameDialog(IWin32Window owner)
    {
        using (SessionNameForm form = new SessionNameForm())
        {
            if (form.ShowDialog(owner) == DialogResult.OK)
            {
                // The text is read here, before the using block disposes the form.
                return form.txtName.Text.Trim();
            }
        }

        return null;
    }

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
        label1 = new Label();
        txtName = new TextBox();
        btnOK = new Button();
        btnCancel = new Button();
        this.SuspendLayout();
        label1.Location = new Point(12, 9);
        label1.Name = "label1";
        label1.Size = new Size(323, 40);
        label1.TabIndex = 0;
        label1.Text = "Please enter a unique session name. This session name will be used by VELTELIX to identify your session.";
        txtName.Location = new Point(14, 48);
        txtName.Name = "txtName";
        txtName.Size = new Size(308, 20);
        txtName.TabIndex = 1;
        btnOK.Location = new Point(163, 85);
        btnOK.Name = "btnOK";
        btnOK.Size = new Size(75, 23);
        btnOK.TabIndex = 2;
        btnOK.Text = "&OK";
        btnOK.UseVisualStyleBackColor = true;
        btnOK.Click += btnOK_Click;
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Location = new Point(247, 85);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(75, 23);
        btnCancel.TabIndex = 3;
        btnCancel.Text = "&Cancel";
        btnCancel.UseVisualStyleBackColor = true;
        this.AcceptButton = btnOK;
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = btnCancel;
        ClientSize = new Size(335, 120);
        this.Controls.Add(btnCancel);
        this.Controls.Add(btnOK);
        this.Controls.Add(txtName);
        this.Controls.Add(label1);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "SessionNameForm";
        StartPosition = FormStartPosition.CenterParent;
        this.Text = "Session Name";
        this.ResumeLayout(performLayout: false);
        PerformLayout();
    }
}
