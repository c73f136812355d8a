/*
 * Runs a periodic scan as a Windows service. OnStart launches a thread that only creates a timer,
 * which fires at once and then every four hours. Each tick downloads the listing page and every
 * page it links to, joins their text, and passes it to PageParse. The thread and timer live in
 * static fields shared by OnStart, OnStop, OnPause and OnContinue, and IsStartSubmit stops a
 * second start from creating another thread.
 */
using System;
using System.Threading;
using WebParseLib;
using System.Text;
using System.Collections.Generic;

namespace ScanWebUpdated
{
    public class WebUpdatedScanService : System.ServiceProcess.ServiceBase
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set once the scan thread has started, so StartNewThread does nothing on later calls.
        /// </summary>
        private bool IsStartSubmit = false;
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public WebUpdatedScanService()
        {
            // 该调用是设计器所必需的。
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
            this.ServiceName = "ScanWebUpdated";
        }

        /// <summary>
        /// 启动服务时执行的代码
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            StartNewThread();
        }

        /// <summary>
        /// 关闭服务时执行的代码
        /// </summary>

        protected override void OnStop()
        {
            // Clears the guard first so a later OnStart can create a fresh thread and timer.
            this.IsStartSubmit = false;
            WebUpdatedScanService.thread.Join();
            WebUpdatedScanService.timer.Dispose();
            WebUpdatedScanService.timer = null;
            WebUpdatedScanService.thread.Abort();
            WebUpdatedScanService.thread = null;
        }

        /// <summary>
        /// 暂停服务时执行的代码
        /// </summary>
        protected override void OnPause()
        {
            WebUpdatedScanService.thread.Join();
            WebUpdatedScanService.timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// 继续服务时执行的代码
        /// </summary>
        protected override void OnContinue()
        {
            WebUpdatedScanService.timer.Change(TimeSpan.Zero, System.TimeSpan.FromHours(4));
        }

        private void StartNewThread()
        {
            if (!this.IsStartSubmit)
            {
                WebUpdatedScanService.thread = new Thread(StartThreadTimer);
                WebUpdatedScanService.thread.Start();
                //临时解决暂停状态下问题
                this.IsStartSubmit = true;
            }
        }

        public static Thread thread = null;
        private static System.Threading.Timer timer;
        /// <summary>
        /// The thread ends as soon as the timer exists, and the ticks then run on thread-pool
        /// threads.
        /// </summary>
        private void StartThreadTimer()
        {
            TimerCallback tcb = StartScan;

            // TimeSpan.Zero runs the first scan immediately rather than waiting four hours.
            timer = new System.Threading.Timer(tcb, null, TimeSpan.Zero, System.TimeSpan.FromHours(4));
        }

        private void StartScan(object state)
        {
            WebPageContent page = new WebPageContent();
            string err = "";
            StringBuilder sb = new StringBuilder(page.GetWebPage(Assistant.KenshuUrl, out err));
            List<string> tmpUrls = page.GetWebPageUrls(sb.ToString());
            // Linked pages are appended after the listing page, in the order GetWebPageUrls
            // returned them.
            foreach (string url in tmpUrls)
                sb.Append(page.GetWebPage(url, out err));

            PageParse pageParse = new PageParse(sb.ToString());
            pageParse.GetPageUpdatedLinks();
        }
    }
}
