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

        protected override void ShowProgress(string text, int percent)
        {
            Action show = () =>
            {
                labMsg.Text = text;
                progress.Value = Math.Max(0, Math.Min(100, percent));
            };
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke(show);
            else
                show();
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
