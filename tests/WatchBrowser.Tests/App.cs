using System.Reflection;
using System.Text.Json.Nodes;
using Common.Text;
using WatchBrowser.Model;

namespace WatchBrowser.Tests
{
    /// <summary>
    /// Starts Form1 in a fresh working folder on the UI thread and reaches its private members.
    /// </summary>
    static class App
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static string NewWorkDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "watchbrowser-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Runs the test body on the UI thread with a started Form1, then closes it.</summary>
        public static Task With(Func<Form1, Task> body, string dir = null) => Ui.Run(async () =>
        {
            var form = await Start(dir ?? NewWorkDir());
            try
            {
                await body(form);
            }
            finally
            {
                await Close(form);
            }
        });

        public static async Task<Form1> Start(string dir)
        {
            Directory.SetCurrentDirectory(dir);
            var form = new Form1();
            form.Show();
            await Ui.Until(() => form.IsDisposed || !Get<bool>(form, "_flgLoading"), 60);
            return form;
        }

        public static async Task Close(Form1 form)
        {
            if (!form.IsDisposed)
            {
                form.Close();
                await Ui.Until(() => form.IsDisposed);
            }
        }

        public static T Get<T>(object target, string name) =>
            (T)target.GetType().GetField(name, Any).GetValue(target);

        public static void Set(object target, string name, object value) =>
            target.GetType().GetField(name, Any).SetValue(target, value);

        public static object Call(object target, string name, params object[] args) =>
            target.GetType().GetMethod(name, Any).Invoke(target, args);

        public static Task CallAsync(object target, string name, params object[] args) =>
            (Task)Call(target, name, args);

        public static TabData Tabs(Form1 form) => Get<TabData>(form, "_tabData");

        public static string Key => (string)typeof(Form1).GetField("TAB_DATA_PASSWORD", Any).GetValue(null);

        /// <summary>Writes the encrypted tab file Form1 reads at start.</summary>
        public static void WriteTabFile(string dir, string json) =>
            File.WriteAllText(Path.Combine(dir, "tabData.dat"), CryptAES.Encrypt(json, Key));

        /// <summary>Runs a script in a pane and gives its JSON result.</summary>
        public static Task<string> Script(Microsoft.Web.WebView2.WinForms.WebView2 view, string script) =>
            view.ExecuteScriptAsync(script);

        /// <summary>Adds a tab through the add button and the CreateTab dialog, as a user does.</summary>
        public static async Task<TabInfo> AddTab(Form1 form, string name, EnmTabType type, int width = 1, int height = 1)
        {
            var count = Tabs(form).TabInfos.Count;
            Ui.OnDialog<Common.Window.CreateTab>(dialog =>
            {
                Control(dialog, "txtTabName").Text = name;
                ((ComboBox)Control(dialog, "cmbTabType")).SelectedIndex = TypeIndex(type);
                ((NumericUpDown)Control(dialog, "numWidthNum")).Value = width;
                ((NumericUpDown)Control(dialog, "numHeightNum")).Value = height;
                ((Button)Control(dialog, "btnOK")).PerformClick();
            });
            Click(Get<PictureBox>(form, "picAddTab"));
            await Ui.Until(() => Tabs(form).TabInfos.Count > count
                && Tabs(form).TabInfos.Last().AreaInfos.All(a => a.WebStatus == EnmWebStatus.Idle));
            return Tabs(form).TabInfos.Last();
        }

        public static int TypeIndex(EnmTabType type) => Array.IndexOf(new[] { EnmTabType.Mercari_Search, EnmTabType.Mercari_Follow,
            EnmTabType.PayPayFurima_Search, EnmTabType.Rakuma_Search, EnmTabType.Update_Check }, type);

        public static Control Control(Control parent, string name) => parent.Controls.Find(name, true).Single();

        /// <summary>Raises a control's Click as a mouse click does.</summary>
        public static void Click(Control control) =>
            typeof(Control).GetMethod("OnClick", Any).Invoke(control, new object[] { EventArgs.Empty });

        /// <summary>Posts a message from the page shown in a pane, as its blank screen does.</summary>
        public static Task Post(WatchWebView view, string json) =>
            view.ExecuteScriptAsync($"window.chrome.webview.postMessage({System.Text.Json.JsonSerializer.Serialize(json)})");

        /// <summary>Lets the pane navigate to a page and waits until the program is idle on it.</summary>
        public static async Task Open(AreaInfo area, string url)
        {
            area.WebView.CoreWebView2.Navigate(url);
            await Ui.Until(() => area.Url == url && area.WebStatus == EnmWebStatus.Idle);
        }
    }

    /// <summary>The site stand-in's data file that test.sh started it with.</summary>
    static class Sites
    {
        static readonly string DataFile = Environment.GetEnvironmentVariable("SITES_DATA");
        static readonly string Original = File.ReadAllText(DataFile);
        static int _next = 1;

        public static void Reset() => File.WriteAllText(DataFile, Original);

        /// <summary>Lists a new item, newest of all.</summary>
        public static string Add(string site, string title, int price, string sellerId = "100")
        {
            var code = (site == "mercari" ? "m9" : site == "paypay" ? "z9" : "r9") + (_next++).ToString("D5");
            var items = JsonNode.Parse(File.ReadAllText(DataFile)).AsArray();
            items.Add(new JsonObject
            {
                ["site"] = site, ["code"] = code, ["title"] = title, ["price"] = price,
                ["seller"] = new JsonObject { ["id"] = sellerId, ["name"] = "テスト出品者" },
                ["image"] = "#336699", ["listed"] = DateTime.Now.AddYears(1).AddMinutes(_next).ToString("s"),
            });
            File.WriteAllText(DataFile, items.ToJsonString());
            return code;
        }
    }
}
