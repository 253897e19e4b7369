/*
 * Keeps one background STA thread running a Windows Forms message loop for all tests, created on
 * the first Run and reused afterwards. Run posts work to that thread's synchronization context. It
 * returns a task that completes with the work's result or exception. A 100 ms timer on the same
 * thread answers each visible modal form once, so tests never block on a dialog.
 */
using System.Reflection;

namespace WatchBrowser.Tests
{
    /// <summary>
    /// Runs the program's forms on one STA thread with a message loop, as Program.Main does.
    /// Message boxes are answered Yes/OK and their texts kept in Messages; a modal dialog is handed
    /// to the next handler queued with OnDialog.
    /// </summary>
    static class Ui
    {
        public static readonly List<string> Messages = new List<string>();
        static readonly Queue<Action<Form>> DialogHandlers = new Queue<Action<Form>>();
        /// <summary>
        /// Forms already answered, so a dialog still visible on a later tick isn't handled twice.
        /// </summary>
        static readonly HashSet<Form> Seen = new HashSet<Form>();
        static SynchronizationContext Context;

        static void Start()
        {
            if (Context != null)
            {
                return;
            }
            // Start blocks until the thread has set Context. Run can then post right after Start
            // returns.
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                var context = new WindowsFormsSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(context);
                Context = context;
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (sender, e) => AnswerModalForms();
                timer.Start();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
        }

        public static Task<T> Run<T>(Func<Task<T>> action)
        {
            // The lock keeps two concurrent first callers from each creating a UI thread.
            lock (Messages)
            {
                Start();
            }
            var done = new TaskCompletionSource<T>();
            Context.Post(async _ =>
            {
                try
                {
                    done.SetResult(await action());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task;
        }

        /// <summary>
        /// Both overloads wrap their work so it runs through the one Task&lt;T&gt; path; the bool
        /// result is discarded.
        /// </summary>
        public static Task Run(Func<Task> action) => Run(async () => { await action(); return true; });

        public static Task Run(Action action) => Run(() => { action(); return Task.FromResult(true); });

        public static void OnDialog<T>(Action<T> handler) where T : Form
        {
            DialogHandlers.Enqueue(form => handler((T)form));
        }

        /// <summary>Waits on the UI thread until the condition holds.</summary>
        public static async Task Until(Func<bool> condition, int seconds = 30)
        {
            // Polls every 100 ms with await rather than blocking, so the message loop keeps
            // running while the condition is pending.
            var limit = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > limit)
                {
                    throw new TimeoutException("condition not met in " + seconds + " s");
                }
                await Task.Delay(100);
            }
        }

        static void AnswerModalForms()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible || !form.Modal || !Seen.Add(form))
                {
                    continue;
                }
                if (form.GetType().Name == "MessageBoxForm")
                {
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Messages.Add((string)text.GetValue(form));
                    form.DialogResult = DialogResult.Yes;
                }
                else if (DialogHandlers.Count > 0)
                {
                    var handler = DialogHandlers.Dequeue();
                    // Posted rather than called, so the timer tick returns before the handler runs
                    // clicks that may open their own modal boxes.
                    Context.Post(_ => handler(form), null);
                }
                else
                {
                    Messages.Add("unexpected dialog " + form.GetType().Name);
                    form.DialogResult = DialogResult.Cancel;
                }
            }
        }
    }
}
