/*
 * Appends timestamped lines to Log.txt in the application's base directory. A static lock
 * serialises the writes, so concurrent callers in this process do not interleave lines.
 */
using System;
using System.IO;

namespace PribeTix
{
    /// <summary>
    /// ログ出力
    /// </summary>
    public static class Logging
    {
        private static readonly object m_Lock = new object();

        /// <summary>
        /// ログ収集有無
        /// </summary>
        public static bool EnableLogging = true;

        /// <summary>
        /// ログファイル名（プログラムと同じフォルダ）
        /// </summary>
        public static string LogFileName
        {
            // The path is rebuilt on every call.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log.txt"); }
        }

        /// <summary>
        /// ログ収集有効時、日時付きの１行をログファイルへ追加する
        /// </summary>
        /// <param name="str">出力文字列</param>
        public static void PutString(string str)
        {
            // EnableLogging is a plain field, so changing it takes effect on the next call.
            if (EnableLogging == false)
                return;

            lock (m_Lock)
            {
                // AppendAllText creates the file if it is missing, and opens and closes it on each
                // call; the stamp is local time with milliseconds.
                File.AppendAllText(LogFileName, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff ") + str + Environment.NewLine);
            }
        }
    }
}
