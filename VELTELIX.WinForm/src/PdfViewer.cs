using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using VELTELIX.Base;
using VELTELIX.WebBrowser;
using VELTELIX.Base.UI;
using VELTELIX.Pdf;
using VELTELIX.Internal;

namespace VELTELIX.WinForm {
	/// <summary>
	/// A control to display PDF file.
	/// </summary>
	[Description("A control to display PDF file.")]
	[ToolboxBitmap(typeof(PdfViewer),"PdfViewer.bmp")]
	public class PdfViewer : WebViewHost {

		/// <summary>
		/// Create a new PdfViewer instance.
		/// </summary>
		public PdfViewer() : base(WebViewHostKind.Plugin){
			// This is created only after the base constructor has run, and every public member
			// forwards to it, so it is never null once construction finishes.
			i_pviewer = new InnerPdfViewer(this);
		}

		/// <summary>
		/// Gets or sets the HTML to be displayed when the PdfViewer is empty.
		/// </summary>
		[DefaultValue("No PDF file loaded.")]
		[Description("Gets or sets the HTML to be displayed when the PdfViewer is empty.")]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design",typeof(UITypeEditor))]
		public string EmptyHtml {
			get {
				return i_pviewer.EmptyHtml;
			}
			set {
				i_pviewer.EmptyHtml = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the PdfViewer is empty.
		/// </summary>
		[Description("Gets a value indicating whether the PdfViewer is empty.")]
		[DefaultValue(false)]
		[Browsable(false)]
		public bool IsEmpty {
			get {
				return i_pviewer.IsEmpty;
			}
		}

		/// <summary>
		/// Occurs when the PdfViewer needs to launch an external Url.
		/// </summary>
		[Description("Occurs when the PdfViewer needs to launch an external Url.")]
		public event LaunchUrlHandler LaunchUrl;
		protected override void OnLaunchUrl(string Url){
			// A subscribed host takes over link handling completely, so nothing is opened here;
			// without a subscriber the viewer opens the link itself.
			if(LaunchUrl != null)LaunchUrl(this,new LaunchUrlEventArgs(Url));
            else {
                Uri uri;
                // Anything that is not an absolute http, https or mailto address is ignored
                // silently, so relative links and other schemes never reach the shell.
                if(TryGetWebUri(Url,out uri))System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
        }

		private static bool TryGetWebUri(string url,out Uri uri){
			if(!Uri.TryCreate(url,UriKind.Absolute,out uri))return false;
			return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto;
		}

		/// <summary>
		/// Load a PDF file from specified location into the PdfViewer.
		/// </summary>
		/// <param name="url">The URL points to the PDF file.</param>
		public WaitableTask Load(string url){
			return i_pviewer.Load(url);
		}

		/// <summary>
		/// Load a PDF file from memory into the PdfViewer.
		/// </summary>
		/// <param name="pdfData">The binary data of the PDF file.</param>
		/// <param name="fileName">The file name of related to the PDF file. This is used to locate temporary resource files downloaded for the associated PDF file, so that the PDF file can be opened without accessing network.</param>
		public WaitableTask Load(byte[] pdfData,string fileName=null){
			return i_pviewer.Load(pdfData,fileName);
		}

		/// <summary>
		/// Clear the PdfViewer.
		/// </summary>
		public void Clear(){
			i_pviewer.Clear();
		}

		/// <summary>
		/// Print the pdf using windows print dialog or provided parameters.
		/// </summary>
		/// <param name="printerSettings">The printer settings to be used. Set to null to show print dialog.</param>
		/// <param name="pageSettings">the page settings to be used.</param>
		public WaitableTask Print(PrinterSettings printerSettings=null,PageSettings pageSettings=null){
			return i_pviewer.Print(printerSettings,pageSettings);
		}

		/// <summary>
		/// Start a new find session to find the text. Use FindSession.Stop to end the session.
		/// </summary>
		/// <param name="text">The text to be found.</param>
		/// <param name="matchCase">true to find the text in case-sensitive mode. false to in case-insensitive mode.</param>
		/// <returns>The new find session.</returns>
		public FindSession StartFindSession(string text,bool matchCase=false){
			// Searching is handled by the base host, not by the inner viewer.
			return base.StartFindSession(text,matchCase);
		}

		protected override bool OnPreferSharedProcess() {
			// Tells the base host that this viewer prefers a shared process.
			return true;
		}

		/// <summary>
		/// Show or hide PDF UI elements.
		/// </summary>
		/// <param name="uiElement">The UI element to be shown or hide.</param>
		/// <param name="show">true to show the element. false to hide the element.</param>
		public void ShowUIElement(PdfViewerUIElement uiElement,bool show){
			i_pviewer.ShowUIElement(uiElement,show);
		}

		InnerPdfViewer i_pviewer;
	} //PdfViewer
} //VELTELIX.WinForm
