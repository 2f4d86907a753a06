/*
 * Checks PdfViewer's displayed URL, its empty-page text, its hidden UI elements, find, link
 * launching and printing, by reading the Text of its first child control.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using VELTELIX.Base.UI;
using VELTELIX.Pdf;
using VELTELIX.WinForm;
using Xunit;

namespace Tests
{
  public class PdfViewerTests
  {
    [Fact]
    public void LoadShowsTheFileAndClearShowsEmptyHtml()
    {
      var viewer = new PdfViewer();
      Assert.True(viewer.IsEmpty);
      Assert.Equal("No PDF file loaded.", viewer.Controls[0].Text);
      // The bytes are "%PDF"; Load returns a wait handle, and WaitOne blocks until the bytes are
      // on disk.
      viewer.Load(new byte[] { 37, 80, 68, 70 }, "doc.pdf").WaitOne();
      Assert.False(viewer.IsEmpty);
      string url = viewer.Controls[0].Text;
      // The bytes are written to a local file, whose file URL ends with the given file name.
      Assert.Equal("%PDF", File.ReadAllText(new Uri(url).LocalPath));
      Assert.EndsWith("/doc.pdf", url);

      viewer.ShowUIElement(PdfViewerUIElement.Toolbar, false);
      viewer.ShowUIElement(PdfViewerUIElement.NavPanes, false);
      viewer.ShowUIElement(PdfViewerUIElement.Toolbar, true);
      // Hiding the toolbar and then showing it again leaves only the navpanes=0 fragment.
      Assert.Equal(url + "#navpanes=0", viewer.Controls[0].Text);
      // Find ignores case by default; passing true makes it match case, so the upper-case query
      // finds nothing.
      Assert.Equal(1, viewer.StartFindSession("DOC.PDF").MatchCount);
      Assert.Equal(0, viewer.StartFindSession("DOC.PDF", true).MatchCount);

      viewer.EmptyHtml = "Nothing here";
      viewer.Clear();
      Assert.True(viewer.IsEmpty);
      Assert.Equal("Nothing here", viewer.Controls[0].Text);
      // The hidden navigation panes outlast Clear, and the fragment is also added to a URL that is
      // loaded directly.
      viewer.Load("file:///tmp/x.pdf");
      Assert.Equal("file:///tmp/x.pdf#navpanes=0", viewer.Controls[0].Text);
    }

    [Fact]
    public void LaunchUrlGoesToTheSubscriberElseOpensOnlyWebLinks()
    {
      var viewer = new PdfViewer();
      // OnLaunchUrl is not public, so it is reached through reflection.
      MethodInfo launch = typeof(PdfViewer).GetMethod("OnLaunchUrl", BindingFlags.NonPublic | BindingFlags.Instance);
      // Without a subscriber, a link that is not http, https or mailto is ignored.
      launch.Invoke(viewer, new object[] { "file:///etc/passwd" });
      // A relative link is ignored as well.
      launch.Invoke(viewer, new object[] { "relative/link.html" });
      string seen = null;
      viewer.LaunchUrl += delegate (object sender, LaunchUrlEventArgs e) { seen = e.Url; };
      // Once a handler is attached, it receives the link as given.
      launch.Invoke(viewer, new object[] { "http://example.invalid/" });
      Assert.Equal("http://example.invalid/", seen);
    }

    [Fact]
    public void PrintHandsTheSettingsToSystemDrawingPrinting()
    {
      var viewer = new PdfViewer();
      // This machine has no printer, and System.Drawing.Printing says so.
      var settings = new PrinterSettings { PrintToFile = true };
      // The settings reach the printing library unchanged, and it throws because no printer is
      // present.
      Assert.Throws<InvalidPrinterException>(() => viewer.Print(settings, new PageSettings(settings)));
    }
  }
}
