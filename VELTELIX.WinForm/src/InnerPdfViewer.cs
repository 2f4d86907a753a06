using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using VELTELIX.Base;
using VELTELIX.Pdf;
using VELTELIX.WebBrowser;
using VELTELIX.WinForm;

namespace VELTELIX.Internal {
	/// <summary>
	/// The PdfViewer's inner viewer: keeps what is loaded and which UI elements are hidden, and
	/// drives the host control.
	/// </summary>
	internal class InnerPdfViewer {
		WebViewHost i_host;
		string i_emptyHtml = "No PDF file loaded.";
		string i_url;
		List<PdfViewerUIElement> i_hidden = new List<PdfViewerUIElement>();

		public InnerPdfViewer(PdfViewer host){
			i_host = host;
			Clear();
		}

		public string EmptyHtml {
			get { return i_emptyHtml; }
			set {
				i_emptyHtml = value;
				if(IsEmpty)Clear();
			}
		}

		public bool IsEmpty {
			get { return i_url == null; }
		}

		public WaitableTask Load(string url){
			i_url = url;
			return i_host.LoadUrl(ViewUrl());
		}

		/// <summary>
		/// Writes the data under its file name into a folder of its own, so that resource files
		/// kept beside it are found there, and opens it from that file.
		/// </summary>
		public WaitableTask Load(byte[] data,string fileName){
			string folder = Path.Combine(Path.GetTempPath(),"VELTELIX.Pdf",Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder,Path.GetFileName(fileName ?? "document.pdf"));
			File.WriteAllBytes(path,data);
			return Load(new Uri(path).AbsoluteUri);
		}

		public void Clear(){
			i_url = null;
			i_host.LoadHtml(i_emptyHtml);
		}

		public WaitableTask Print(PrinterSettings printerSettings,PageSettings pageSettings){
			if(printerSettings == null){
				using(PrintDialog dialog = new PrintDialog()){
					if(dialog.ShowDialog(i_host) != DialogResult.OK)return null;
					printerSettings = dialog.PrinterSettings;
				}
			}
			return i_host.Print(printerSettings,pageSettings);
		}

		public void ShowUIElement(PdfViewerUIElement uiElement,bool show){
			i_hidden.Remove(uiElement);
			if(!show)i_hidden.Add(uiElement);
			if(!IsEmpty)i_host.LoadUrl(ViewUrl());
		}

		/// <summary>
		/// The loaded URL with the PDF open parameters that hide elements, e.g. "#toolbar=0".
		/// </summary>
		string ViewUrl(){
			string url = i_url;
			foreach(PdfViewerUIElement element in i_hidden)
				url += (url == i_url ? "#" : "&") + element.ToString().ToLower() + "=0";
			return url;
		}
	}
}

namespace VELTELIX.Pdf {
	/// <summary>
	/// The PDF UI elements that PdfViewer.ShowUIElement shows or hides.
	/// </summary>
	public enum PdfViewerUIElement {
		Toolbar,
		NavPanes,
		ScrollBar
	}
}
