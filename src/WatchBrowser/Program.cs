/*
 * Starts the WinForms application as a single instance. A named mutex is claimed without waiting,
 * and a second instance that finds it held shows a message and exits before any form is created.
 * GC.KeepAlive keeps the mutex referenced until Application.Run returns, so it is not collected
 * and released while Form1 is open.
 */
using System;

namespace WatchBrowser
{
    static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            //２重起動防止
            //Mutexクラスの初期化
            System.Threading.Mutex myMutex = new System.Threading.Mutex(false, "WATCH_BROWSER");
            //Mutexの所有権が要求できるか
            if (myMutex.WaitOne(0, false) == false)
            {
                //できなければ、すでに起動していると判断して終了
                System.Windows.Forms.MessageBox.Show("本ソフトウェアは複数起動できません。");
                return;
            }
            ApplicationConfiguration.Initialize();
            Application.Run(new Form1());
            GC.KeepAlive(myMutex);
        }
    }

    /// <summary>
    /// .NET 6 以降のプロジェクトで生成されるアプリケーション設定 (net48 用)
    /// </summary>
    internal static class ApplicationConfiguration
    {
        /// <summary>
        /// Both settings must be applied before any window is created;
        /// SetCompatibleTextRenderingDefault throws if a window already exists.
        /// </summary>
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
