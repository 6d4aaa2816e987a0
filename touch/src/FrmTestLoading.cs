using HZH_Controls.Forms;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace touch
{
    /// <summary>The start-up progress over the loading form; checkUpdate asks the back-end for a newer build.</summary>
    public class FrmTestLoading : FrmLoading
    {
        private readonly Label labMsg = new Label { Location = new Point(20, 20), Size = new Size(360, 30), TextAlign = ContentAlignment.MiddleCenter };
        private readonly ProgressBar progress = new ProgressBar { Location = new Point(20, 60), Size = new Size(360, 24) };

        public FrmTestLoading()
        {
            ClientSize = new Size(400, 110);
            BackColor = Color.White;
            Controls.Add(labMsg);
            Controls.Add(progress);
        }

        private string progressText = "";
        private int progressPercent;

        /// <summary>Keeps the latest progress and shows it on the form's own thread once it has a window.</summary>
        protected override void ShowProgress(string text, int percent)
        {
            progressText = text;
            progressPercent = Math.Max(0, Math.Min(100, percent));
            try
            {
                if (IsHandleCreated)
                    BeginInvoke(new Action(applyProgress));
            }
            catch (InvalidOperationException)
            {
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            applyProgress();
        }

        private void applyProgress()
        {
            labMsg.Text = progressText;
            progress.Value = progressPercent;
        }

        /// <summary>
        /// Asks the back-end for the version of this program; when it names a newer one with a
        /// url, the build is downloaded into the update folder beside the program.
        /// </summary>
        public static void checkUpdate()
        {
            Result r = Commons.getVersion("touch").GetAwaiter().GetResult();
            if (r.code != "0" || r.data == null)
                return;
            Version newest;
            string url = Convert.ToString(r.data["url"]);
            if (!Version.TryParse(Convert.ToString(r.data["version"]), out newest) || newest <= Assembly.GetExecutingAssembly().GetName().Version || url == "")
                return;
            Directory.CreateDirectory("update");
            string saved = Commons.HttpDownloadFile(url, Path.Combine("update", Path.GetFileName(new Uri(url).LocalPath)));
            if (saved != "")
                Commons.WriteLog("新版本" + newest + "已下载:" + saved);
        }
    }
}
