/*
 * Tests LogUtil and XmlUtil helpers that work without InitLogger. They cover protocol numbers from
 * command-line arguments, XML save and load through a file, a stream and an embedded resource, and
 * how an entry's level text maps to LogUtil.LogLevel.
 */
using System.IO;
using SolnoNix.Common;
using Xunit;

namespace SolnoNix.Tests
{
    /// <summary>
    /// 初期化を必要としないユーティリティのテスト
    /// </summary>
    public class UtilTest
    {
        /// <summary>
        /// 識別子（第2引数）からプロトコルナンバーを取得する。大文字小文字は区別しない。
        /// </summary>
        [Fact]
        public void GetProtocolNo_ReadsSecondArgument()
        {
            Assert.Equal(0, LogUtil.GetProtocolNo(new[] { "app.exe", "/int" }));
            Assert.Equal(1, LogUtil.GetProtocolNo(new[] { "app.exe", "/MAIL" }));
            Assert.Equal(2, LogUtil.GetProtocolNo(new[] { "app.exe", "/net" }));
            Assert.Equal(-1, LogUtil.GetProtocolNo(new[] { "app.exe", "/ftp" }));
            // A single-element array yields -1 rather than an index error.
            Assert.Equal(-1, LogUtil.GetProtocolNo(new[] { "app.exe" }));
        }

        /// <summary>
        /// ファイルとストリームの両方でオブジェクトが保存・復元される。
        /// </summary>
        [Fact]
        public void XmlUtil_RoundTripsThroughFileAndStream()
        {
            LogInfo info = new LogInfo { ID = "T0001", Level = "INFO", Message = "保存 {0}" };

            // GetTempFileName creates an empty file; finally deletes it even when an assertion
            // fails.
            string path = Path.GetTempFileName();
            try
            {
                XmlUtil.SaveAsFile(path, info);
                LogInfo fromFile = XmlUtil.LoadFromFile<LogInfo>(path);
                Assert.Equal(new[] { "T0001", "INFO", "保存 {0}" }, new[] { fromFile.ID, fromFile.Level, fromFile.Message });

                // File.Create truncates the file, so the stream round trip cannot pass by reading
                // back the earlier file output.
                using (FileStream stream = File.Create(path))
                {
                    XmlUtil.SaveAsStream(stream, info);
                }
                using (FileStream stream = File.OpenRead(path))
                {
                    LogInfo fromStream = XmlUtil.LoadFromStream<LogInfo>(stream);
                    Assert.Equal(new[] { "T0001", "INFO", "保存 {0}" }, new[] { fromStream.ID, fromStream.Level, fromStream.Message });
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 埋め込みのログメッセージマスタが LogMessage として読み込める。
        /// </summary>
        [Fact]
        public void LoadFromAssemblyResource_ReadsMessageMaster()
        {
            // LogMessageListPath names the embedded resource, and the master maps each ID to an
            // entry whose Level is text.
            LogMessage master = XmlUtil.LoadFromAssemblyResource<LogMessage>(LogUtil.LogMessageListPath);

            Assert.Equal("WARN", master.GetMessage("L0004").Level);
        }

        /// <summary>
        /// 未知のレベル文字列は FATAL、ログ情報が無いときは WARN になる。
        /// </summary>
        [Fact]
        public void GetLogLevel_FallsBackForUnknownAndMissing()
        {
            // Level matching is case-sensitive: lowercase warn is not WARN and falls back to
            // FATAL, while a null entry gives WARN.
            Assert.Equal(LogUtil.LogLevel.FATAL, LogUtil.GetLogLevel(new LogInfo { ID = "T0001", Level = "warn", Message = "{0}" }));
            Assert.Equal(LogUtil.LogLevel.WARN, LogUtil.GetLogLevel(null));
        }
    }
}
