/*
 * Appends timestamped lines to a per-day service log under the program directory, creating the Log
 * folder when it is missing.
 */
using System;
using System.IO;

namespace telneVan.PayUtils
{
    /// <summary>
    /// 服务日志
    /// </summary>
    public class LogHelper
    {
        private static readonly object LogLock = new object();

        /// <summary>
        /// 服务日志文件：程序目录下 Log/ServiceLog_yyyyMMdd.log
        /// </summary>
        private static string ServiceLogPath => Path.Combine(AppContext.BaseDirectory, "Log", "ServiceLog_" + DateTime.Now.ToString("yyyyMMdd") + ".log");

        /// <summary>
        /// 写入一行带时间戳的服务日志
        /// </summary>
        /// <param name="text">日志内容</param>
        public static void WriteServiceLog(string text)
        {
            // The lock keeps concurrent writers in this process from interleaving appends. The
            // path is recomputed on each access, so writes after midnight go to the next day's
            // file.
            lock (LogLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ServiceLogPath));
                File.AppendAllText(ServiceLogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
            }
        }
    }
}
