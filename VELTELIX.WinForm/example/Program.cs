using System;
using System.IO;
using System.Windows.Forms;
using VELTELIX.WinForm;

// Example: a form with a PdfViewer that loads the PDF file named on the command line.
static class Program {
	[STAThread]
	static void Main(string[] args){
		Form form = new Form { Text = "PdfViewer Example", Width = 800, Height = 600 };
		PdfViewer viewer = new PdfViewer { Dock = DockStyle.Fill };
		form.Controls.Add(viewer);
		if(args.Length > 0)viewer.Load(File.ReadAllBytes(args[0]),Path.GetFileName(args[0]));
		Application.Run(form);
	}
}
