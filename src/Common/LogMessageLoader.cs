/*
 * Loads the log message master once from the embedded resource named by
 * LogUtil.LogMessageListPath. It caches the result in a static field, so later calls return the
 * same object.
 */
namespace SolnoNix.Common
{
    /// <summary>
    /// ログメッセージマスタローダ
    /// ログメッセージマスタファイルからのロードを行うクラス。
    /// </summary>
    internal class LogMessageLoader
    {
        private static LogMessage Instance = null;

        /// <summary>
        /// ログメッセージマスタの情報を取得
        /// </summary>
        /// <returns>ログメッセージマスタの情報</returns>
        public static LogMessage Load()
        {
            if (Instance == null)
            {
                Instance = XmlUtil.LoadFromAssemblyResource<LogMessage>(LogUtil.LogMessageListPath);
            }

            return Instance;
        }
    }
}
