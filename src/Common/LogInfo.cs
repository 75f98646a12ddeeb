/*
 * Holds one entry of the log message master. Each entry is an ID, a level name and a message
 * format string. The entries are filled from XML and are plain read-write strings with no checks.
 */
namespace SolnoNix.Common
{
    /// <summary>
    /// ログメッセージ情報クラス
    /// </summary>
    public class LogInfo
    {
        private string _id;
        private string _level;
        private string _message;

        /// <summary>
        /// ログメッセージを特定するID
        /// </summary>
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// ログメッセージの出力レベル
        /// </summary>
        public string Level
        {
            get { return _level; }
            set { _level = value; }
        }

        /// <summary>
        /// ログメッセージ
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }
}
