/*
 * Holds the log message master as an array of LogInfo entries that XML deserialization fills. Its
 * lookup searches the entries in order, comparing IDs case-sensitively, and returns the first
 * match or null.
 */
using System.Xml.Serialization;

namespace SolnoNix.Common
{
    /// <summary>
    /// ログメッセージクラス
    /// ログメッセージをIDから取得
    /// </summary>
    public class LogMessage
    {
        private LogInfo[] logList;

        /// <summary>
        /// ログメッセージマスタの設定値を取得する。
        /// </summary>
        [XmlArrayItem(IsNullable = true)]
        public LogInfo[] LogList
        {
            get { return logList; }
            set { logList = value; }
        }

        /// <summary>
        /// IDからログメッセージを取得する。
        /// </summary>
        /// <param name="id">ログメッセージを特定するID</param>
        /// <returns>ログメッセージ</returns>
        public LogInfo GetMessage(string id)
        {
            // A null or empty ID returns null without touching the list. When an ID appears twice,
            // the earliest entry wins.
            if (!string.IsNullOrEmpty(id))
            {
                // IDからメッセージを取り出す
                foreach (var logInfo in logList)
                {
                    if (id.Equals(logInfo.ID))
                    {
                        return logInfo;
                    }
                }
            }

            return null;
        }

    }
}
