// Stand-in for the VELTELIX.WebBrowser renderer host, which a browser engine drives. It renders
// nothing: it shows what it was given (the URL, or the HTML as text), finds text in what it shows,
// prints that text through System.Drawing.Printing, and hands a clicked link to OnLaunchUrl.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using VELTELIX.Base;
using VELTELIX.Base.UI;

namespace VELTELIX.WebBrowser
{
    /// <summary>The kind of content a host is made for.</summary>
    public enum WebViewHostKind
    {
        Browser,
        Plugin
    }

    public class WebViewHost : UserControl
    {
        readonly RichTextBox view = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, DetectUrls = true };

        public WebViewHost(WebViewHostKind kind)
        {
            view.LinkClicked += delegate(object sender, LinkClickedEventArgs e) { OnLaunchUrl(e.LinkText); };
            Controls.Add(view);
        }

        public WaitableTask LoadUrl(string url)
        {
            return Show(url);
        }

        public WaitableTask LoadHtml(string html)
        {
            return Show(html);
        }

        WaitableTask Show(string text)
        {
            view.Text = text;
            return WaitableTask.Done();
        }

        public WaitableTask Print(PrinterSettings printerSettings, PageSettings pageSettings)
        {
            using (PrintDocument document = new PrintDocument())
            {
                document.PrinterSettings = printerSettings;
                if (pageSettings != null)
                    document.DefaultPageSettings = pageSettings;
                document.PrintPage += delegate(object sender, PrintPageEventArgs e)
                {
                    e.Graphics.DrawString(view.Text, Font, Brushes.Black, e.MarginBounds);
                };
                document.Print();
            }
            return WaitableTask.Done();
        }

        public FindSession StartFindSession(string text, bool matchCase)
        {
            return new FindSession(view, text, matchCase);
        }

        protected virtual void OnLaunchUrl(string url)
        {
        }

        protected virtual bool OnPreferSharedProcess()
        {
            return false;
        }
    }

    /// <summary>Finds text in what the host shows and selects the first match.</summary>
    public class FindSession
    {
        readonly RichTextBox view;

        internal FindSession(RichTextBox view, string text, bool matchCase)
        {
            this.view = view;
            StringComparison comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            for (int i = view.Text.IndexOf(text, comparison); i >= 0 && text.Length > 0; i = view.Text.IndexOf(text, i + 1, comparison))
                if (MatchCount++ == 0)
                    view.Select(i, text.Length);
        }

        public int MatchCount { get; private set; }

        public void Stop()
        {
            view.Select(0, 0);
        }
    }
}

namespace VELTELIX.Base
{
    /// <summary>Work that a caller can wait for.</summary>
    public class WaitableTask
    {
        readonly ManualResetEvent done = new ManualResetEvent(false);

        internal static WaitableTask Done()
        {
            WaitableTask task = new WaitableTask();
            task.done.Set();
            return task;
        }

        public bool WaitOne(int millisecondsTimeout = Timeout.Infinite)
        {
            return done.WaitOne(millisecondsTimeout);
        }
    }
}

namespace VELTELIX.Base.UI
{
    public delegate void LaunchUrlHandler(object sender, LaunchUrlEventArgs e);

    public class LaunchUrlEventArgs : EventArgs
    {
        public LaunchUrlEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}
