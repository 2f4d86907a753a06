namespace App.Internal {
    using System;
    using System.Threading;
    using System.Windows.Forms;

    ////////////////////////////////////////////////////////////////

    public partial class MainForm {

        private class DebugMonitorSession : DebugChannelBase {

            private MainForm owner;

            public DebugMonitorSession(MainForm owner, string pipe_name)
                : base(pipe_name) {

                this.owner = owner;
            }

            /// <summary>
            /// Posts to the form's context captured in MainForm_Load so that txtLogs is touched
            /// only on that thread. A failing Post is logged, not thrown.
            /// </summary>
            public override void PostMessage(string message) {
                try {
                    owner.syncContext.Post(delegate(object args) {
                        owner.AppendLog("Remote Debug Monitor - {0}", ValueReader<ValueSource<MonitorMessage>>.Read(message));
                    }, null);
                }
                catch (Exception ex) {
                    Logger.Write(ex.ToString());
                }
            }

            private void ShowAlertInfo(object message) {
                owner.AppendLog("Remote Debug Monitor - {0}", ((AlertInfo)message).ToString());
            }

        }
    }
}
