/*
 * Declares static members of the Fenbao form, a shared one-second timer and an instance field,
 * plus two delegate types.
 */
using HZH_Controls;
using HZH_Controls.Controls;
using HZH_Controls.Forms;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Net.Http;
namespace touch
{
    public partial class Fenbao : FrmWithTitle
    {
        /// <summary>
        /// Static, so every Fenbao instance shares this timer; a System.Timers.Timer is created
        /// stopped and raises nothing until started.
        /// </summary>
        static System.Timers.Timer timer = new System.Timers.Timer(1000);
        public static Fenbao Instance = null;

        private delegate void ShowDelegate(string strshow);
        delegate Task TBackFn();
    }
}
