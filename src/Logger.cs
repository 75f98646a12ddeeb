/*
 * Wraps log4net. The constructor configures it from an XML file and keeps watching that file,
 * GetLogger hands out loggers by name or by type, and DateRollingDelete prunes old backups of
 * date-rolled log files. LogUtil creates one instance and calls DateRollingDelete once, right
 * after configuration and after the message master is loaded.
 */
using log4net;
using log4net.Appender;
using log4net.Repository;
using System;
using System.IO;

namespace SolnoNix
{
    /// <summary>
    /// ログユーティリティクラス
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// 本クラスのインスタンスの生成
        /// </summary>
        /// <param name="xmlPath">log4net.xmlの絶対パス</param>
        public Logger(string xmlPath)
        {
            // ConfigureAndWatch rereads the file when it changes, so edits to levels or appenders
            // apply without a restart. The Logger object keeps no state of its own.
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(xmlPath));
        }

        /// <summary>
        /// 利用可能なロガーのLogインターフェースを取得する
        /// </summary>
        /// <param name="loggerName">ロガー名</param>
        /// <returns>log4net:ILogインターフェース</returns>
        public ILog GetLogger(string loggerName)
        {
            return LogManager.GetLogger(loggerName);
        }

        /// <summary>
        /// ロガー名に1クラス名を指定するときはこちら
        /// </summary>
        /// <param name="loggerType">利用可能なクラスの型</param>
        /// <returns>ログインターフェイス</returns>
        public ILog GetLogger(Type loggerType)
        {
            return LogManager.GetLogger(loggerType);
        }

        /// <summary>
        /// ローテーションバックアップファイル削除
        /// </summary>
        public void DateRollingDelete()
        {
            try
            {
                ILoggerRepository[] repositories = LogManager.GetAllRepositories();
                foreach (ILoggerRepository repository in repositories)
                {
                    foreach (IAppender appender in repository.GetAppenders())
                    {
                        FileAppender fileAppender = appender as FileAppender;

                        if (fileAppender != null)
                        {
                            RollingFileAppender rollingAppender = fileAppender as RollingFileAppender;
                            // Only rolling appenders in Date mode with at least one backup allowed
                            // are pruned; size-rolled and plain file appenders are untouched.
                            if (rollingAppender != null && rollingAppender.RollingStyle == RollingFileAppender.RollingMode.Date && rollingAppender.MaxSizeRollBackups >= 1)
                            {
                                string folder = Path.GetDirectoryName(fileAppender.File);
                                string name = Path.GetFileNameWithoutExtension(fileAppender.File);
                                // Keeps the text before the first dot. Example:
                                // "C:\logs\app.main.log" gives name "app" and extension ".log", so
                                // the search pattern is "app*.log". A name with no dot is kept
                                // whole.
                                name = name.Split('.')[0];
                                string extention = Path.GetExtension(fileAppender.File);

                                // The pattern also matches the live log file and any other file
                                // sharing the prefix and extension, so all of them count toward
                                // the limit.
                                string[] result = Directory.GetFiles(folder, string.Format("{0}*{1}", name, extention), SearchOption.TopDirectoryOnly);
                                Array.Sort<string>(result);

                                // Deletes from the front of the name-sorted list until the count
                                // equals MaxSizeRollBackups. For example, 7 matches with a limit
                                // of 5 delete result[0] and result[1].
                                for (int i = 0; (result.Length - i) > rollingAppender.MaxSizeRollBackups; i++)
                                {
                                    File.Delete(result[i]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a locked file or a missing folder, stops the pruning and is
                // logged under ID L0004 with the exception message.
                LogUtil.Write(
                    ex,
                    System.Reflection.MethodInfo.GetCurrentMethod(),
                    "L0004",
                    string.Format("バックアップファイルの削除に失敗しました。\r\n{0}", ex.Message));
            }
        }
    }
}
