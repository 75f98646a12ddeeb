/*
 * Routes application log calls to log4net, either with a level and text chosen by the caller or
 * with a log ID looked up in the message master. InitLogger must run first: it sets the
 * LogBaseDirectory environment variable, creates the Logger that reads the log4net XML, loads the
 * master and prunes old date-rolled files. ID-based writes look up the LogInfo, map its level text
 * to LogLevel, format its message with the arguments and pass the result to one of two private
 * writers. One writer picks the log4net logger by the caller's declaring type and the other by a
 * LoggerName member's name. Both writers append the type name and dispatch on the level.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using SolnoNix.Common;
using log4net;

namespace SolnoNix
{
    /// <summary>
    /// ログ出力Utility
    /// </summary>
    public class LogUtil
    {
        /// <summary>
        /// ログ出力レベル
        /// </summary>
        public enum LogLevel
        {
            /// <summary>致命的エラー</summary>
            FATAL = 0,

            /// <summary>回復不能なエラー</summary>
            ERROR = 1,

            /// <summary>回復可能なエラー、あるいは予期しない事態</summary>
            WARN = 2,

            /// <summary>
            /// それなりに重要な意味を持つ一般的な情報を記したログ
            /// 機能や状態の進捗、状態の遷移を示す
            /// </summary>
            INFO = 3,

            /// <summary>
            /// アプリケーション開発者に向けてデバッグしやすくさせるための情報を記したログ
            /// </summary>
            DEBUG = 4
        }

        /// <summary>
        /// ロガー名
        /// </summary>
        public enum LoggerName
        {
            /// <summary>
            /// NacCom
            /// </summary>
            NacCom = 0,

            /// <summary>
            /// データページセットファイルの格納
            /// </summary>
            DatasetStorageLogger,

            /// <summary>
            /// 自己解凍
            /// </summary>
            UpdateLogger,

            /// <summary>
            /// NETトレース
            /// </summary>
            NetTraceLogger,

            /// <summary>
            /// HTTPトレース
            /// </summary>
            HttpTraceLogger,

            /// <summary>
            /// メールトレース
            /// </summary>
            MailTraceLogger
        }

        /// <summary>
        /// Environment variable name that InitLogger sets before log4net reads its XML, so the
        /// configuration can resolve its output folder from it.
        /// </summary>
        private const string LOGGER_LOG_DIRECTORY = "LogBaseDirectory";

        /// <summary>ログファイル格納場所</summary>
        public static string LogPath
        {
            get;
            set;
        }

        /// <summary>
        /// Starts with a backslash, so it works when concatenated to a base folder; Path.Combine
        /// would treat it as rooted and drop the base.
        /// </summary>
        public const string LOG4NET = @"\Settings\log4net.xml";

        /// <summary>ログメッセージ情報</summary>
        public const string LogMessageListPath = "SolnoNix.Resources.LogMessageList.xml";

        /// <summary>
        /// Shared Logger that stays null until InitLogger finds the config file; IsDebugEnabled and
        /// both private writers check it, so logging quietly does nothing without configuration.
        /// </summary>
        private static Logger _Instance;

        /// <summary>
        /// Logger初期化
        /// </summary>
        /// <param name="xmlPath">log4net.xmlの絶対パス</param>
        /// <param name="logDirectory">ログ出力先</param>
        /// <returns>Loggerインスタンス</returns>
        public static Logger InitLogger(string xmlPath, string logDirectory)
        {
            // Only the first successful setup sticks, and later calls return the cached Logger
            // whatever arguments they pass. If the file was missing, _Instance stays null, so the
            // next call repeats the whole setup, including the warning box.
            if (_Instance == null)
            {
                //log4net.xml内に指定しているログ出力先親ディレクトリにアプリケーションの出力先を設定
                Environment.SetEnvironmentVariable(LOGGER_LOG_DIRECTORY, string.IsNullOrEmpty(logDirectory) ? string.Empty : logDirectory);

                //ログ設定XMLの存在確認
                if (System.IO.File.Exists(xmlPath))
                {
                    _Instance = new Logger(xmlPath);
                }
                else
                {
                    //ログ設定XMLが存在しない場合、エラー出力、ログ出力は行わない
                    MessageBox.Show("ログ設定ファイルが存在しないため、ログ出力されません。\r\n" +
                                    "このまま使用することは可能ですが、プログラムを再インストールすることを推奨します。", 
                                    "警告",
                                    MessageBoxButtons.OK, 
                                    MessageBoxIcon.Warning);
                }

                //ログメッセージマスタの初期化
                _logMessageList = LogMessageLoader.Load();

                //ローテーションバックアップファイル削除
                if (_Instance != null)
                {
                    // Runs after the master is loaded, because a deletion failure is reported
                    // through the ID-based Write under L0004.
                    _Instance.DateRollingDelete();
                }
            }

            return _Instance;
        }

        /// <summary>
        /// ログレベルが、デバッグ出力可能かどうかを設定する。
        /// </summary>
        /// <param name="type">クラスタイプ</param>
        /// <returns>IsDebugEnabled プロパティの値</returns>
        public static bool IsDebugEnabled(Type type)
        {
            // Reports debug as disabled until a Logger exists. Otherwise the answer follows the
            // caller's type logger's effective level in the log4net configuration.
            if (_Instance == null)
            {
                return false;
            }

            return _Instance.GetLogger(type).IsDebugEnabled;
        }

        /// <summary>
        /// ログの書き込みを行う。
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="type">クラスタイプ</param>
        /// <param name="message">
        /// ログ出力メッセージ
        /// </param>
        /// <param name="e">例外の内容</param>
        static void Write(LogLevel level, Type type, string message, Exception e)
        {
            // Drops the entry silently when InitLogger has not created a Logger.
            if (_Instance == null)
            {
                return;
            }

            // メソッドの情報をメッセージに付加する
            ILog log = _Instance.GetLogger(type);
            // The type name is appended, e.g. "Started" becomes "Started [SolnoNix.Foo]".
            message = string.Format("{0} [{1}]", message, type);

            //ログレベルごとに出力先を決定
            switch (level)
            {
                // Only FATAL, ERROR and WARN pass the exception to log4net. INFO and DEBUG drop
                // it, so an exception attached to an INFO-level ID is not written.
                case LogLevel.FATAL:
                    //FATAL
                    log.Fatal(message, e);
                    break;
                case LogLevel.ERROR:
                    //ERROR
                    log.Error(message, e);
                    break;
                case LogLevel.WARN:
                    //WARN
                    log.Warn(message, e);
                    break;
                case LogLevel.INFO:
                    //INFO
                    log.Info(message);
                    break;
                case LogLevel.DEBUG:
                    //DEBUG
                    if (log.IsDebugEnabled)
                    {
                        log.Debug(message);
                    }
                    break;
            }
        }

        /// <summary>
        /// Log message master loaded by InitLogger. The ID-based Write overloads read it directly,
        /// so they need InitLogger to have run.
        /// </summary>
        private static LogMessage _logMessageList = null;

        /// <summary>
        /// ログを書き込みを行う
        /// </summary>
        /// <param name="e">例外情報</param>
        /// <param name="method">実行メソッド</param>
        /// <param name="logId">ログID</param>
        /// <param name="args">付加情報</param>
        public static void Write(Exception e, MethodBase method, string logId, params string[] args)
        {
            // ログメッセージ情報を取得し、ログ出力レベルを取得
            LogInfo logInfo = _logMessageList.GetMessage(logId);
            // An unknown ID yields null here. GetLogLevel turns that into WARN, and GetMessage
            // turns it into a not-found text that lists the arguments.
            LogLevel loglevel = GetLogLevel(logInfo);

            // ログ出力内容を取得
            string message = GetMessage(logInfo, logId, args);

            // ログ出力処理
            LogUtil.Write(loglevel, method.DeclaringType, message, e);
        }

        /// <summary>
        /// ログの書き込みを行う。
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="type">クラスタイプ</param>
        /// <param name="message">ログ出力メッセージ</param>
        public static void Write(LogLevel level, Type type, string message)
        {
            Write(level, type, message, null);
        }

        /// <summary>
        /// ログの書き込みを行う。
        /// </summary>
        /// <param name="loggerName">書き込み先ログファイル</param>
        /// <param name="level">ログレベル</param>
        /// <param name="type">クラスタイプ</param>
        /// <param name="message">ログに出力するメッセージ</param>
        /// <param name="e">例外の内容</param>
        static void Write(LoggerName loggerName, LogLevel level, Type type, string message, Exception e)
        {
            // Like the type-based writer, this does nothing before a Logger exists. Otherwise it
            // picks the logger by the enum member's name, so LoggerName.HttpTraceLogger selects
            // the log4net logger named "HttpTraceLogger".
            if (_Instance == null)
            {
                return;
            }

            // メソッドの情報をメッセージに付加する
            ILog log = _Instance.GetLogger(Enum.GetName(typeof(LoggerName), loggerName));

            // The type is still appended, so entries in named loggers show the calling class.
            message = string.Format("{0} [{1}]", message, type);

            // Handles exceptions by level exactly as the type-based writer does: only FATAL, ERROR
            // and WARN record the exception.
            switch (level)
            {
                case LogLevel.FATAL: //FATAL
                    log.Fatal(message, e);
                    break;
                case LogLevel.ERROR: //ERROR
                    log.Error(message, e);
                    break;
                case LogLevel.WARN: //WARN
                    log.Warn(message, e);
                    break;
                case LogLevel.INFO: //INFO
                    log.Info(message);
                    break;
                case LogLevel.DEBUG: //DEBUG
                    if (log.IsDebugEnabled)
                    {
                        log.Debug(message);
                    }
                    break;
            }
        }

        /// <summary>
        /// ログを書き込みを行う
        /// </summary>
        /// <param name="loggerName">書き込み先ログファイル名</param>
        /// <param name="level">ログレベル</param>
        /// <param name="type">クラスタイプ</param>
        /// <param name="message">ログに出力するメッセージ</param>
        public static void Write(LoggerName loggerName, LogLevel level, Type type, string message)
        {
            Write(loggerName, level, type, message, null);
        }

        /// <summary>
        /// ログを書き込みを行う
        /// </summary>
        /// <param name="method">実行メソッド</param>
        /// <param name="logId">ログID</param>
        /// <param name="args">付加情報</param>
        public static void Write(MethodBase method, string logId, params string[] args)
        {
            // The null binds to the Exception parameter because an enum cannot be null, so this
            // resolves to the Exception, MethodBase overload with no exception attached.
            Write(null, method, logId, args);
        }

        /// <summary>
        /// ログを書き込みを行う
        /// </summary>
        /// <param name="loggerName">書き込み先ログファイル名</param>
        /// <param name="method">実行メソッド</param>
        /// <param name="logId">ログID</param>
        /// <param name="args">付加情報</param>
        public static void Write(LoggerName loggerName, MethodBase method, string logId, params string[] args)
        {
            // The null fills the Exception parameter of the five-argument overload, so no
            // exception is attached.
            Write(null, loggerName, method, logId, args);
        }

        /// <summary>
        /// ログを書き込みを行う
        /// </summary>
        /// <param name="e">例外情報</param>
        /// <param name="loggerName">書き込み先ログファイル名</param>
        /// <param name="method">実行メソッド</param>
        /// <param name="logId">ログID</param>
        /// <param name="args">付加情報</param>
        public static void Write(Exception e, LoggerName loggerName, MethodBase method, string logId, params string[] args)
        {
            // Same lookup, level and text as the type-based ID writer. Only the target differs:
            // loggerName picks the logger, while the declaring type is appended to the text.
            LogInfo logInfo = _logMessageList.GetMessage(logId);
            LogLevel loglevel = GetLogLevel(logInfo);

            // ログ出力内容を取得
            string message = GetMessage(logInfo, logId, args);

            // ログを書き込みを行う
            Write(loggerName, loglevel, method.DeclaringType, message, e);
        }

        /// <summary>
        /// IDから出力メッセージを取得する。
        /// </summary>
        /// <returns>付加情報を付与したログ情報</returns>
        public static string GetMessage(LogInfo logInfo, string logId, params string[] args)
        {
            StringBuilder strMessage = new StringBuilder();
            // Null arguments become an empty array, so the loops and string.Format below need no
            // null checks.
            args = (args == null) ? new string[0] : args;

            // For an unknown ID, each argument goes on its own bracketed line; for example, args
            // "a","b" add "\r\n[a]\r\n[b]" after the not-found text, later flattened to spaces.
            if (logInfo == null)
            {
                //対応するIDが存在しません。
                strMessage.Append("対応するログIDが存在しません。");
                foreach (string message in args)
                {
                    strMessage.Append(string.Format("\r\n[{0}]", message));
                }
            }
            else
            {
                //対応するIDが存在します
                //引数の数が合わない等の例外が発生するケースがあります
                try
                {
                    // The master message is a composite format string, so "File {0} copied" with
                    // {"x.txt"} gives "File x.txt copied". Extra arguments are ignored, but a
                    // placeholder past the last argument throws.
                    strMessage.Append(string.Format(logInfo.Message, args));
                }
                catch (Exception ex)
                {
                    //引数アンマッチ。
                    strMessage.AppendLine(logInfo.Message);

                    // On failure the raw format text is kept, and a second entry is written under
                    // ID L0006. It lists each argument with a two-wide number, e.g. "\r\n引数
                    // 1=[a]".
                    string message = "ログID[" + logId + "]の引数不正です。";
                    for (int i = 0; i < args.Length; i++)
                    {
                        message = string.Format("{0}\r\n引数{1,2}=[{2}]", message, i + 1, args[i]);
                    }

                    // GetCurrentMethod here is GetMessage itself, so this entry logs under
                    // LogUtil's own logger.
                    Write(ex, MethodBase.GetCurrentMethod(), "L0006", message);
                }
            }

            //文頭にログIDを付加する。
            //スペースは文の終了と判定してもらうために挿入
            strMessage.Insert(0, "[" + logId + "] ");
            //改行コードをスペースに変換
            strMessage.Replace("\r\n", " ");
            // Replacing "\r\n" first turns each CRLF into one space; the other order would leave a
            // stray "\r". For example, ID L0001 with text "A\r\nB" becomes "[L0001] A B".
            strMessage.Replace("\n", " ");

            return strMessage.ToString();
        }

        /// <summary>
        /// ログ出力レベルを出力メッセージから取得する。
        /// </summary>
        /// <param name="logInfo">ログ情報</param>
        /// <returns>ログ出力レベル</returns>
        public static LogLevel GetLogLevel(LogInfo logInfo)
        {
            // ログ出力先行インデックス
            LogLevel logLevel = LogLevel.FATAL;

            // An unknown ID logs as WARN. A known ID whose Level is not one of the five exact
            // uppercase names keeps the FATAL default, so "Info" or "info" logs as FATAL.
            if (logInfo == null)
            {
                logLevel = LogLevel.WARN;
            }
            else
            {
                // ログ出力先行インデックスを出力レベルから取得
                switch (logInfo.Level)
                {
                    case "FATAL":
                        logLevel = LogLevel.FATAL;
                        break;
                    case "ERROR":
                        logLevel = LogLevel.ERROR;
                        break;
                    case "WARN":
                        logLevel = LogLevel.WARN;
                        break;
                    case "INFO":
                        logLevel = LogLevel.INFO;
                        break;
                    case "DEBUG":
                        logLevel = LogLevel.DEBUG;
                        break;
                }
            }

            return logLevel;
        }

        /// <summary>識別子からプロトコルナンバーを取得する。</summary>
        /// <returns>プロトコルナンバー</returns>
        public static int GetProtocolNo(string[] args)
        {
            // Matches args[1] case-insensitively: "/int" gives 0, "/mail" gives 1 and "/net" gives
            // 2. Fewer than two arguments, an empty value or other text gives -1; for example,
            // {"app.exe", "/MAIL"} gives 1.
            int protocolNo = -1; //プロトコルナンバー

            //プロトコルナンバーの取得
            if (args.Length > 1)
            {
                string identifier = args[1]; //識別子

                if (string.IsNullOrEmpty(args[1]) == false)
                {
                    if (string.Compare(identifier, "/int", true) == 0)
                    {
                        //インターネットベクタプロトコル
                        protocolNo = 0;
                    }
                    else if (string.Compare(identifier, "/mail", true) == 0)
                    {
                        //メールベクタプロトコル
                        protocolNo = 1;
                    }
                    else if (string.Compare(identifier, "/net", true) == 0)
                    {
                        //共通VANプロトコル
                        protocolNo = 2;
                    }
                }
            }
            return protocolNo;
        }
    }
}
