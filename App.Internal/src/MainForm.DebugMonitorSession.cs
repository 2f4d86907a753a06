namespace App.Internal {
    using System;
    using System.Threading;
    using System.Windows.Forms;

    ////////////////////////////////////////////////////////////////

    public partial class MainForm {

        private class DebugMonitorSession : DebugChannelBase {

            private MainForm owner;

            public DebugMonitorSession(MainForm _this, string pipe_name)
                : base(pipe_name) {

                this.owner = _this;
            }

            /// <summary>
            /// Posts to the form's context captured in MainForm_Load so that txtLogs is touched
            /// only on that thread. A failing Post is logged, not thrown.
            /// </summary>
            public override void PostMessage(string message) {
                try {
                    owner.syncContext.Post(delegate(object args) {
                        owner.AppendLog("Remote Debug Monitor - {0}", ValueReader<ValueSource<kxcb>>.sxev(message));
                    }, null);
                }
                catch (Exception ex) {
                    Logger.jeeq(ex.ToString());
                }
            }

            private void ShowAlertInfo(object message) {
                owner.AppendLog("Remote Debug Monitor - {0}", ((AlertInfo)message).ToString());
            }

        }
    }
}
