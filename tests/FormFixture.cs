using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HZH_Controls.Controls;
using touch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace touch.Tests
{
    /// <summary>
    /// Starts the program's form once, as Program does, on a UI thread of its own, in this
    /// folder with a fresh copy of the shipped touch.ini and templates.
    /// </summary>
    public class FormFixture : IDisposable
    {
        public Form1 Form;
        public readonly List<Exception> Errors = new List<Exception>();

        public FormFixture()
        {
            // Each back-end call blocks a pool thread on a WebClient call that, under Mono, needs further
            // pool threads to finish. Where several run at once (an order's lines, template and totals,
            // beside a test's own checks), with as many threads as cores Mono took up to 10 s to add
            // threads, so a test's wait could end first.
            ThreadPool.SetMinThreads(32, 32);
            string here = new Uri(typeof(FormFixture).Assembly.CodeBase).LocalPath;
            here = Path.GetDirectoryName(here);
            Environment.CurrentDirectory = here;
            string root = here;
            while (!Directory.Exists(Path.Combine(root, "touch")))
                root = Path.GetDirectoryName(root);
            File.Copy(Path.Combine(root, "touch", "touch.ini"), "touch.ini", true);
            File.Delete("printout.txt");
            var ui = new Thread(() =>
            {
                Application.ThreadException += (sender, e) => Errors.Add(e.Exception);
                try
                {
                    // Mono installs a context of its own with each new control unless AutoInstall is off.
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    SynchronizationContext.SetSynchronizationContext(UI.Context = new CountingContext(new WindowsFormsSynchronizationContext()));
                    Form = new Form1();
                    Application.Run(Form);
                }
                catch (Exception ex)
                {
                    Errors.Add(ex);
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(UI.WaitFor(() => Form != null && Form.IsHandleCreated && Form.Visible
                && !UI.Get<bool>(Form, "m_is_loading") && !Application.OpenForms.OfType<FrmTestLoading>().Any(), 30000), "the form did not finish loading " + string.Join("\n", Errors));
        }

        public void Dispose()
        {
            Form.BeginInvoke(new Action(() => Application.ExitThread()));
        }
    }

    /// <summary>
    /// The form's thread's synchronization context: it hands its work to the WinForms one and counts the
    /// program's async handlers that have not ended, so a test can wait until an earlier action's back-end
    /// calls have all answered and the form has taken in their answers.
    /// </summary>
    public class CountingContext : SynchronizationContext
    {
        readonly SynchronizationContext inner;
        public int Running;

        public CountingContext(SynchronizationContext inner)
        {
            this.inner = inner;
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref Running);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref Running);
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            inner.Post(callback, state);
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            inner.Send(callback, state);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    [CollectionDefinition("form")]
    public class FormCollection : ICollectionFixture<FormFixture>
    {
    }

    /// <summary>Drives the form the way a user does: through its controls and their events.</summary>
    public static class UI
    {
        public static Form1 Form;
        public static CountingContext Context;

        public static T Ctl<T>(string name) where T : Control
        {
            return (T)Form.Controls.Find(name, true).Single();
        }

        public static void On(Action action)
        {
            Form.Invoke(action);
        }

        public static T On<T>(Func<T> read)
        {
            return (T)Form.Invoke(read);
        }

        /// <summary>Raises a control's event on the UI thread without waiting, as a click does.</summary>
        public static void Raise(object target, string eventName, object sender = null, EventArgs e = null)
        {
            Form.BeginInvoke(new Action(() =>
            {
                for (Type t = target.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo field = t.GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic);
                    if (field != null)
                    {
                        ((Delegate)field.GetValue(target))?.DynamicInvoke(sender ?? target, e ?? EventArgs.Empty);
                        return;
                    }
                }
                Invoke(target, "On" + eventName, e ?? EventArgs.Empty);
            }));
        }

        public static void Click(Control control)
        {
            if (control is Button)
                Form.BeginInvoke(new Action(() => ((Button)control).PerformClick()));
            else
                Raise(control, control is HZH_Controls.Controls.UCBtnExt ? "BtnClick" : "Click");
        }

        public static object Invoke(object target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                if (m != null)
                    return m.Invoke(target, args);
            }
            throw new MissingMethodException(method);
        }

        /// <summary>Calls one of Fenbao's own methods on the UI thread.</summary>
        public static object Call(string method, params object[] args)
        {
            return Form.Invoke(new Func<object>(() => Invoke(Form, method, args)));
        }

        public static T Get<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(target);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Waits for condition, read on the UI thread unless onUi is false (a call to the back-end must not block it).</summary>
        public static bool WaitFor(Func<bool> condition, int timeout = 10000, bool onUi = true)
        {
            for (int waited = 0; waited < timeout; waited += 50)
            {
                try
                {
                    if (Form == null || !onUi ? condition() : On(condition))
                        return true;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>Waits, after the first sign of an action, until the async handlers it started, and the back-end calls they await, have ended.</summary>
        public static void Settle()
        {
            Assert.True(WaitFor(() => Context.Running == 0), "the form's back-end calls did not end");
        }

        public static T Dialog<T>(Func<T, bool> which = null) where T : Form
        {
            T dialog = null;
            Assert.True(WaitFor(() => (dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (which == null || which(f)))) != null), typeof(T).Name + " did not open");
            return dialog;
        }

        public static void Answer(Form dialog, DialogResult result)
        {
            dialog.Invoke(new Action(() => dialog.DialogResult = result));
            Assert.True(WaitFor(() => !dialog.Visible), "the dialog did not close");
        }

        public static string Ini(string key, string section = "TOUCH")
        {
            return new IniFile("./touch.ini").readIni(section, key, null);
        }

        public static void SetIni(string key, string value)
        {
            new IniFile("./touch.ini").writeIni(key, value);
        }

        /// <summary>Types text into a pick list and chooses the first row it offers.</summary>
        public static void Choose(string comboName, string text)
        {
            var combo = Ctl<HZH_Controls.Controls.UCComboxGrid>(comboName);
            var grid = Get<DataGridView>(combo, "grid");
            On(() =>
            {
                grid.Visible = false;
                combo.txtInput.Text = text;
                Invoke(combo.txtInput, "OnKeyUp", new KeyEventArgs(Keys.A));
            });
            Assert.True(WaitFor(() => grid.Visible && grid.Rows.Count > 0), "no rows for " + text);
            On(() => Invoke(grid, "OnCellClick", new DataGridViewCellEventArgs(0, 0)));
        }

        public static void ChooseOrder()
        {
            Choose("ucBillCode", "DD20261201");
            Assert.True(WaitFor(() => Ctl<UCTextBoxEx>("ucItem6").InputText == "150" && Ctl<UCTextBoxEx>("ucProductionSN").InputText == "G2612-01"));
            Settle();
        }

        /// <summary>Saves the roll shown through the confirm dialog, and gives its id.</summary>
        public static int Confirm()
        {
            var remark = Ctl<HZH_Controls.Controls.UCRollText>("ucRollRemark");
            On(() => remark.Text = "");
            Answer(Dialog<FrmConform>(), DialogResult.OK);
            Assert.True(WaitFor(() => remark.Text.StartsWith("新增成功")), "not saved: " + remark.Text);
            string text = On(() => remark.Text);
            Settle();
            return int.Parse(text.Substring(text.IndexOf('[') + 1, text.IndexOf(']') - text.IndexOf('[') - 1));
        }
    }
}
