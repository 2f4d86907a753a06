namespace App.Internal {
    using System;
    using System.Threading;
    using System.Windows.Forms;

    ////////////////////////////////////////////////////////////////

    public partial class MainForm {

        /// <summary>
        /// All state is static, so at most one monitor runs per process; Start and Stop toggle it.
        /// </summary>
        private class RemoteMonitor : NativeHandleBase {

            private static System.Windows.Forms.IWin32Window parentWindow;

            private static System.Threading.SynchronizationContext syncContext;

            private static AlertChannel channel = null;
            private static bool showAlert = false;

            public static void Start(System.Windows.Forms.IWin32Window parent_form, bool show_alert) {
                NativeHelper.NativeInfo info;
                // A non-zero eventHandle means the monitor is already running, so a second Start
                // keeps the first parent window, context and channel.
                if (eventHandle != IntPtr.Zero)
                    return;
                parentWindow = parent_form;
                syncContext = System.Threading.SynchronizationContext.Current;

                info = new NativeHelper.NativeInfo();
                NativeHelper.Initialize(ref info);
                showAlert = show_alert;
                eventHandle = NativeWait.CreateEvent(ref info, true, false, eventName);
                channel = new AlertChannel();
            }

            public static void Stop() {
                // Calling Stop before Start, or calling it twice, does nothing.
                if (eventHandle == IntPtr.Zero)
                    return;

                NativeWait.CloseHandle(eventHandle);
                // Clearing eventHandle here is what lets a later Start run again.
                eventHandle = IntPtr.Zero;
                channel.Stop();
                channel = null;
            }

            /// <summary>
            /// Blocks the caller until the countdown dialog closes; it does nothing when alerts are
            /// off.
            /// </summary>
            public static void ShowAlert(int pid, string app_name) {
                if (showAlert)
                {
                    Logger.Write("Display RDMAlert, PID({0}), {1}", pid, app_name);
                    // The dialog is modal to parentWindow, the form given to Start.
                    using (CountdownAlertForm dialog = new CountdownAlertForm(pid, app_name))
                        dialog.ShowDialog(parentWindow);
                }
            }

            private enum AlertKind {
                Show,
                Hide
            }

            private class AlertChannel : EventHub<AlertKind> {
                public AlertChannel()
                    : base(AppInfo.GetAlertChannelName()) {
                }

                /// <summary>
                /// A Show request is answered on the window's thread, after its alert closes.
                /// </summary>
                protected override void OnRequest(Subscriptions<AlertKind, object>.Requester subscription, DispatchBase<AlertKind>.Request msg) {
                    if (msg.Kind == AlertKind.Show)
                        syncContext.Post(new AlertSubscriber(subscription, msg).DispatchAlert, null);
                }

                private class AlertSubscriber {
                    Subscriptions<AlertKind, object>.Requester subscription;
                    int processId;
                    string appName;

                    /// <summary>
                    /// Keeps the process id and app name from the message so the alert can show
                    /// them when dispatched.
                    /// </summary>
                    public AlertSubscriber(Subscriptions<AlertKind, object>.Requester subscription, DispatchBase<AlertKind>.Request msg) {
                        this.subscription = subscription;
                        this.processId = msg.GetProcessId();
                        this.appName = msg.GetAppName();
                    }

                    /// <summary>
                    /// The Show reply goes out only after the alert is dismissed, and it is sent
                    /// even when alerts are off.
                    /// </summary>
                    public void DispatchAlert(object state) {
                        MainForm.RemoteMonitor.ShowAlert(processId, appName);
                        subscription.Send(new DispatchBase<AlertKind>.Response(AlertKind.Show));
                    }

                }
            }
        }
    }
}
