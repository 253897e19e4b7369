/*
 * Reports the machine-wide processor load as a percentage. It reads one shared Windows performance
 * counter for total processor time, which is created on the first GetInstance call and reused
 * after that.
 */
using System.Diagnostics;

namespace Common
{
    /// <summary>
    /// CPU使用率取得クラス
    /// </summary>
    class CpuUsage
    {
        private static CpuUsage? _instance;

        private readonly PerformanceCounter _counter = new PerformanceCounter("Processor", "% Processor Time", "_Total");

        public static CpuUsage GetInstance()
        {
            if (_instance == null)
            {
                _instance = new CpuUsage();
            }
            return _instance;
        }

        /// <summary>
        /// マシン全体のCPU使用率（％）を取得する
        /// </summary>
        /// <returns></returns>
        public float GetCpuUsage()
        {
            // PerformanceCounter computes this rate from the difference between two samples, so
            // the first call returns 0. Later calls give the load since the previous call.
            return _counter.NextValue();
        }
    }
}
