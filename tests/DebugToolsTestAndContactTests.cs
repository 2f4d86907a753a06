/*
 * Drives the Debug Tools main window through its Run Test and Contact Us menu items. Each test
 * gives Ui a handler that receives every dialog the window opens. The handler fills in the dialog,
 * clicks its buttons and records what it saw, and the assertions run once the menu click returns.
 * The contact test also starts ContactService.exe on a random port and sends requests to it
 * through http_proxy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using App.Internal;
using Xunit;

namespace Tests
{
  public class DebugToolsTestAndContactTests
  {
    static MainForm Open() => DebugToolsWindowTests.Open();

    static ToolStripMenuItem Tools(MainForm form, int index) => DebugToolsWindowTests.Tools(form, index);

    /// <summary>
    /// The Run Test submenu is item 3 of the Tools menu; index 0 opens the built-in test runner and
    /// index 1 the custom test form.
    /// </summary>
    static ToolStripItem RunTest(MainForm form, int index) => Tools(form, 3).DropDownItems[index];

    /// <summary>
    /// Finds a button by name and clicks it.
    /// </summary>
    static void Click(Control form, string button) => Ui.Find<Button>(form, button).PerformClick();

    [Fact]
    public void BuiltInTestRunsTheCheckedTestsAndSendsThePackedResult()
    {
      string[] listed = null;
      bool enabledBefore = true, enabledAfter = false;
      string result = null, clipboard = null, message = null;
      using (var ui = new Ui(dialog =>
      {
        if (dialog is TestRunnerForm)
          Ui.Later(dialog, delegate
          {
            var tests = Ui.Find<CheckedListBox>(dialog);
            listed = tests.Items.Cast<object>().Select(t => t.ToString()).ToArray();
            // Read before anything is checked, so it shows that Run starts out disabled.
            enabledBefore = Ui.Find<Button>(dialog, "btnRun").Enabled;
            // Checks only item 1, CT2, so the packed result must leave out CT1.
            tests.SetItemChecked(1, true);
            // The Run button becomes enabled only after the check takes effect, so the test waits
            // for it instead of clicking at once.
            Ui.Until(() => Ui.Find<Button>(dialog, "btnRun").Enabled);
            enabledAfter = true;
            Click(dialog, "btnRun");
            result = Ui.Find<TextBox>(dialog, "txtResult").Text;
            Click(dialog, "btnCopy");
            clipboard = Clipboard.GetText();
            // Send opens a ContactForm whose message box must hold the same packed result, as the
            // branch below records.
            Click(dialog, "btnSend");
            dialog.Close();
          });
        if (dialog is ContactForm)
        {
          message = Ui.Find<TextBox>(dialog, "txtMsg").Text;
          dialog.Close();
        }
      }))
      using (MainForm form = Open())
      {
        RunTest(form, 0).PerformClick();
        Assert.Equal(new[] { "CT1 System Information", "CT2 Runtime Log" }, listed);
        Assert.False(enabledBefore);
        Assert.True(enabledAfter);
        Assert.Equal(result, clipboard);
        Assert.Equal(result, message);
        // The result is base64 text of gzip-compressed XML; decoding it this way shows which tests
        // ran.
        var xml = new StreamReader(new GZipStream(new MemoryStream(Convert.FromBase64String(result)), CompressionMode.Decompress)).ReadToEnd();
        Assert.Contains("<Output>== CT2 Runtime Log ==", xml);
        Assert.Contains("Read back: Runtime log test ", xml);
        Assert.DoesNotContain("CT1", xml);
      }
    }

    [Fact]
    public void CustomTestRunsATestByNumberWithItsArguments()
    {
      string[] outputs = new string[2];
      using (var ui = new Ui(dialog =>
      {
        if (dialog is CustomTestForm)
          Ui.Later(dialog, delegate
          {
            var number = Ui.Find<TextBox>(dialog, "txtTestNo");
            // "X2" is not a valid test number, so Start shows a message box with an empty caption
            // and runs nothing.
            number.Text = "X2";
            Click(dialog, "Start");
            // Leading and trailing spaces and lower case are accepted: " ct2 " runs CT2.
            number.Text = " ct2 ";
            Ui.Find<TextBox>(dialog, "txtArgs").Text = "hello there";
            Ui.Find<TextBox>(dialog, "txtName").Text = "Ann";
            Click(dialog, "Start");
            // Start stays disabled while a test runs; waiting for it to come back means the output
            // is complete.
            Ui.Until(() => Ui.Find<Button>(dialog, "Start").Enabled);
            outputs[0] = Ui.Find<TextBox>(dialog, "txtResult").Text;
            // CT9 passes the format check, but the result box reports it as unknown.
            number.Text = "CT9";
            Click(dialog, "Start");
            Ui.Until(() => Ui.Find<Button>(dialog, "Start").Enabled);
            outputs[1] = Ui.Find<TextBox>(dialog, "txtResult").Text;
            dialog.Close();
          });
      }))
      using (MainForm form = Open())
      {
        RunTest(form, 1).PerformClick();
        Assert.Equal(new[] { ": Please enter a valid test number." }, ui.Messages);
        // Newlines are normalised before comparing, so the check does not depend on which line
        // ending the output uses.
        Assert.StartsWith("Run by: Ann\r\n== CT2 Runtime Log ==\r\nLog file: ", outputs[0].Replace(Environment.NewLine, "\r\n"));
        Assert.EndsWith("Read back: Runtime log test hello there\nTest completed.\n", outputs[0].Replace("\r\n", "\n"));
        Assert.Equal("Unknown test number: CT9\n", outputs[1].Replace("\r\n", "\n"));
      }
    }

    [Fact]
    public void ContactUsPackagesChecksAndSendsTheMessageAndRemembersTheSender()
    {
      string store = Tool.TempDir(), package = Path.Combine(Tool.TempDir(), "contact.eoddf");
      // A random port in 20000–39999 makes a clash with another listener less likely.
      int port = new Random().Next(20000, 40000);
      // Points the app's HTTP traffic at ContactService.exe on that port.
      Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port + "/");
      // The message goes over https to the stand-in, whose own certificate is trusted here.
      string standIn = new X509Certificate2(Path.Combine(Tool.Out, "ContactService.crt")).GetCertHashString();
      // Accepts certificates with no errors, or the one whose hash matches ContactService.crt.
      ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
        errors == SslPolicyErrors.None || certificate.GetCertHashString() == standIn;
      string[] filled = null;
      string shown = null;
      using (Process service = Tool.Start(Path.Combine(Tool.Out, "ContactService.exe"), port + " " + store))
      using (var ui = new Ui(dialog =>
      {
        if (dialog is ContactForm)
          Ui.Later(dialog, delegate
          {
            Func<string, TextBox> box = name => Ui.Find<TextBox>(dialog, name);
            ListBox files = Ui.Find<ListBox>(dialog);
            // Records the email and name boxes and the attachment count as the form opens; later
            // opens overwrite this.
            filled = new[] { box("txtEmail").Text, box("txtName").Text, files.Items.Count.ToString() };
            // With no attachments, as when ShowContactForm is given nulls below, the form is
            // closed at once.
            if (filled[2] == "0") { dialog.Close(); return; }
            shown = files.GetItemText(files.Items[0]);
            // Each Send below fixes one fault and leaves the next, so the messages appear in the
            // order checked later.
            box("txtEmail").Text = "not an address";
            Click(dialog, "Send");
            box("txtEmail").Text = "ann@example.com";
            // The addresses differ only in case, and this still counts as a mismatch.
            box("txtEmail2").Text = "Ann@example.com";
            Click(dialog, "Send");
            box("txtEmail2").Text = "ann@example.com";
            box("txtName").Text = "";
            Click(dialog, "Send");
            box("txtName").Text = "Ann";
            box("txtPhone").Text = "555-0100";
            // An empty order number is accepted and sent as "Order: " with nothing after it.
            box("txtOrderNo").Text = "";
            Click(dialog, "Send");
            box("txtSubject").Text = "Help";
            box("txtMsg").Text = "It broke.";
            Click(dialog, "Send");
            dialog.Close();
          });
        else if (!(dialog is SendMessageForm))
          Ui.SaveAs(dialog, package);
      }))
      {
        // Waits for the service's first output line, so it is listening before the form sends.
        service.StandardOutput.ReadLine();
        // Answers yes to the question of whether to send the packaged file.
        ui.Yes = true;
        using (MainForm form = Open())
          Tools(form, 4).PerformClick();
        Assert.Equal(new[] { "1" }, filled.Skip(2));
        Assert.Equal(package, shown);
        Assert.Equal(new[] {
          "EO Debug Tools: Debug files packaged saved to file: " + package + ". Do you want to send this file to Contoso Software?",
          "Contact Us: Please enter a valid email address.",
          "Contact Us: Email addresses do not match.",
          "Contact Us: Please enter your name.",
          "Contact Us: Please enter a subject.",
          "Contact Us: The message was sucessfully sent. Please check your email for further instructions." }, ui.Messages);
        // The service stores each received message in its own directory; Single checks that
        // exactly one arrived.
        string sent = Directory.GetDirectories(store).Single();
        // The subject gains " (Debug Tools)", and fields follow in this fixed order.
        Assert.Equal("Email: ann@example.com\nSubject: Help (Debug Tools)\nName: Ann\nPhone: 555-0100\nOrder: \nMessage: It broke.\n",
          File.ReadAllText(Path.Combine(sent, "message.txt")));
        using (var zip = ZipFile.OpenRead(Path.Combine(sent, "contact.eoddf")))
          Assert.NotNull(zip.GetEntry("Runtime.log"));

        // The next window reads the saved contact details back.
        ui.Yes = false;
        using (MainForm form = Open())
          ContactForm.ShowContactForm(form, null, null);
        // Email and name come back from saved settings; the zero count shows the form opened with
        // no files.
        Assert.Equal(new[] { "ann@example.com", "Ann", "0" }, filled);

        // Saved settings without contact details leave the boxes empty.
        File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EO.Total", "DebugTools.xml"), "<DebugTools />");
        using (MainForm form = Open())
          ContactForm.ShowContactForm(form, null, null);
        Assert.Equal(new[] { "", "", "0" }, filled);
      }
    }
  }
}
