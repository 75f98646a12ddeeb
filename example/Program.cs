/*
 * Sets up logging from the log4net settings file beside the executable, with output in a Log
 * folder there. It then writes one entry by level, one by message ID and one to the named
 * UpdateLogger, and prints the protocol number from the command line. Initialization comes ahead
 * of every Write.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SolnoNix.Example
{
    /// <summary>
    /// SolnoNix の呼び出し例
    /// 呼び出し元の Windows Forms アプリケーションと同じ手順でログを初期化し、各種類のログを1件ずつ書く。
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// エントリポイント
        /// </summary>
        private static void Main()
        {
            //実行ファイルと同じ場所の Log フォルダに出力する
            string logDirectory = Path.Combine(Application.StartupPath, "Log");
            LogUtil.InitLogger(Application.StartupPath + LogUtil.LOG4NET, logDirectory);

            //レベル指定
            LogUtil.Write(LogUtil.LogLevel.INFO, typeof(Program), "サンプルを開始しました。");
            //メッセージID指定
            LogUtil.Write(MethodBase.GetCurrentMethod(), "L0004", "メッセージIDによる出力です。");
            //ロガー名指定
            LogUtil.Write(LogUtil.LoggerName.UpdateLogger, LogUtil.LogLevel.INFO, typeof(Program), "UpdateLogger への出力です。");

            // GetCommandLineArgs puts the executable path at index 0, so GetProtocolNo reads the
            // first user argument; per UtilTest, anything but /int, /mail or /net gives -1.
            Console.WriteLine("プロトコルナンバー: {0}", LogUtil.GetProtocolNo(Environment.GetCommandLineArgs()));
            Console.WriteLine("ログ出力先: {0}", logDirectory);
        }
    }
}
