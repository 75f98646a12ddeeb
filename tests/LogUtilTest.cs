/*
 * Tests LogUtil after it has been initialized once with the shipped log4net settings, writing into
 * a fresh temporary folder. xUnit builds LoggerFixture once and gives the same instance to each
 * test. The tests therefore share the folder, the returned Logger and the global log4net
 * repository. Tests either write through LogUtil and read the dated files back, or attach extra
 * appenders to drive DateRollingDelete. Those appenders are removed in finally so that later tests
 * see the shipped configuration.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Xunit;

namespace SolnoNix.Tests
{
    /// <summary>
    /// 出荷する Settings/log4net.xml で一度だけ初期化するフィクスチャ
    /// 初期化前に古い日付の NacCom ファイルを置き、InitLogger による削除を確かめられるようにする。
    /// </summary>
    public class LoggerFixture
    {
        /// <summary>初期化前に置いた古いバックアップファイル（古い順）</summary>
        public readonly string[] OldFiles;

        /// <summary>ログ出力先</summary>
        public readonly string LogDirectory = Path.Combine(Path.GetTempPath(), "SolnoNixTest_" + Guid.NewGuid().ToString("N"));

        /// <summary>InitLogger の戻り値</summary>
        public readonly Logger Logger;

        /// <summary>
        /// フィクスチャを生成する。
        /// </summary>
        public LoggerFixture()
        {
            Directory.CreateDirectory(LogDirectory);
            // Ten backups dated 2000-01-01 to 2000-01-10; the two-digit day keeps name order equal
            // to date order, which InitLogger_DeletesOldestBackups relies on.
            OldFiles = Enumerable.Range(1, 10)
                .Select(day => Path.Combine(LogDirectory, string.Format("NacCom.200001{0:00}.log", day)))
                .ToArray();
            foreach (string file in OldFiles)
            {
                File.WriteAllText(file, "old");
            }

            // テストホストの Application.StartupPath はホストの場所なので、テストの出力先（AppDomain の基底）を使う
            Logger = LogUtil.InitLogger(AppDomain.CurrentDomain.BaseDirectory + LogUtil.LOG4NET, LogDirectory);
        }
    }

    /// <summary>
    /// 初期化後のログ出力のテスト
    /// </summary>
    public class LogUtilTest : IClassFixture<LoggerFixture>
    {
        private readonly LoggerFixture _fixture;

        /// <summary>
        /// テストを生成する。
        /// </summary>
        public LogUtilTest(LoggerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// 指定した名前の当日ログファイルの内容を読む。
        /// </summary>
        private string ReadLog(string name)
        {
            // Sorting by name puts the current-date file after the year-2000 backups, so Last
            // picks it; Last throws if nothing matches.
            string path = Directory.GetFiles(_fixture.LogDirectory, name + ".*.log").OrderBy(file => file).Last();
            // The appender keeps the file open for writing, so the read must allow ReadWrite
            // sharing to open it.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// InitLogger は Logger を返し、古いバックアップを古い順に maxSizeRollBackups 個まで削除する。
        /// </summary>
        [Fact]
        public void InitLogger_DeletesOldestBackups()
        {
            Assert.NotNull(_fixture.Logger);

            // Single throws unless exactly one RollingFileAppender named NacComAppender is
            // configured.
            RollingFileAppender appender = LogManager.GetRepository().GetAppenders()
                .OfType<RollingFileAppender>().Single(a => a.Name == "NacComAppender");
            // The current file goes after the ten backups, and only the last MaxSizeRollBackups
            // names are expected to remain. For example, with a value of 3 the 11 names skip 8,
            // leaving the day 09 and 10 backups and the current file.
            string[] expected = _fixture.OldFiles.Concat(new[] { appender.File })
                .Skip(_fixture.OldFiles.Length + 1 - appender.MaxSizeRollBackups).ToArray();

            Assert.Equal(expected, Directory.GetFiles(_fixture.LogDirectory, "NacCom*.log").OrderBy(file => file).ToArray());
        }

        /// <summary>
        /// 日付でローテートする、ファイル名「名前yyyyMMdd.log」のアペンダーを作る。
        /// </summary>
        private static RollingFileAppender CreateDateAppender(string file)
        {
            // The date pattern carries the extension, so with StaticLogFileName false each file is
            // named as the given base followed directly by yyyyMMdd.log.
            RollingFileAppender appender = new RollingFileAppender
            {
                File = file,
                RollingStyle = RollingFileAppender.RollingMode.Date,
                StaticLogFileName = false,
                DatePattern = "yyyyMMdd'.log'",
                MaxSizeRollBackups = 1,
                Layout = new PatternLayout("%message%newline")
            };
            appender.ActivateOptions();
            return appender;
        }

        /// <summary>
        /// 拡張子の前にドットの無いファイル名のアペンダーがあっても、後に続くアペンダーの古いバックアップは削除される。
        /// </summary>
        [Fact]
        public void DateRollingDelete_NameWithoutDot_KeepsDeleting()
        {
            foreach (int day in Enumerable.Range(1, 10))
            {
                File.WriteAllText(Path.Combine(_fixture.LogDirectory, string.Format("MailTraceLogger.200001{0:00}.log", day)), "old");
            }
            // ルートのアペンダーは名前付きロガーのアペンダーより先に処理される
            RollingFileAppender noDot = CreateDateAppender(Path.Combine(_fixture.LogDirectory, "NoDot"));
            // The base "NoDot" gives names such as NoDot20000101.log, with nothing between base
            // and date.
            log4net.Repository.Hierarchy.Logger root = ((Hierarchy)LogManager.GetRepository()).Root;
            root.AddAppender(noDot);
            try
            {
                _fixture.Logger.DateRollingDelete();
            }
            finally
            {
                // Removing and closing in finally restores the root's appenders for the other
                // tests even if DateRollingDelete throws.
                root.RemoveAppender(noDot);
                noDot.Close();
            }

            // Seven of the ten MailTraceLogger files remaining shows that deletion went on past
            // the NoDot appender rather than stopping there.
            Assert.Equal(7, Directory.GetFiles(_fixture.LogDirectory, "MailTraceLogger*.log").Length);
        }

        /// <summary>
        /// 削除に失敗したとき（ログフォルダが無い）は L0004 で WARN を出力する。
        /// </summary>
        [Fact]
        public void DateRollingDelete_LogsL0004OnFailure()
        {
            string folder = Path.Combine(_fixture.LogDirectory, "Removed");
            // Creating the appender opens its file in the folder; closing it and deleting the
            // folder leaves an appender whose directory no longer exists.
            RollingFileAppender removed = CreateDateAppender(Path.Combine(folder, "Removed."));
            removed.Close();
            Directory.Delete(folder, true);
            // A named logger carries the broken appender so that DateRollingDelete meets it among
            // the configured appenders.
            log4net.Repository.Hierarchy.Logger holder = (log4net.Repository.Hierarchy.Logger)((Hierarchy)LogManager.GetRepository()).GetLogger("RemovedHolder");
            holder.AddAppender(removed);
            try
            {
                _fixture.Logger.DateRollingDelete();
            }
            finally
            {
                // The appender is already closed, so removing it is enough.
                holder.RemoveAppender(removed);
            }

            // The failure is expected as a WARN entry in NacCom, with DateRollingDelete returning
            // normally.
            Assert.Contains("WARN  [L0004] バックアップファイルの削除に失敗しました。", ReadLog("NacCom"));
        }

        /// <summary>
        /// レベル指定の出力は NacCom に「メッセージ [型]」で書かれ、DEBUG は有効なときだけ書かれる。
        /// </summary>
        [Fact]
        public void Write_ByLevel_GoesToMainFile()
        {
            LogUtil.Write(LogUtil.LogLevel.INFO, GetType(), "レベル出力");
            // The shipped configuration must enable DEBUG here, or the DEBUG line below would
            // never be written.
            Assert.True(LogUtil.IsDebugEnabled(GetType()));
            LogUtil.Write(LogUtil.LogLevel.DEBUG, GetType(), "デバッグ出力");

            string log = ReadLog("NacCom");
            Assert.Contains("INFO  レベル出力 [SolnoNix.Tests.LogUtilTest]", log);
            Assert.Contains("DEBUG デバッグ出力 [SolnoNix.Tests.LogUtilTest]", log);
        }

        /// <summary>
        /// ID指定の出力：既知のID、未知のID、引数不足。
        /// </summary>
        [Fact]
        public void Write_ById_UsesMessageMaster()
        {
            MethodBase method = MethodBase.GetCurrentMethod();
            LogUtil.Write(method, "L0004", "ID出力");
            // L9999 has no master entry, so the expected line uses a fallback message at WARN,
            // then each argument in brackets and the exception text.
            LogUtil.Write(new InvalidOperationException("例外"), method, "L9999", "引数A", "引数B");
            LogUtil.Write(method, "L0004");

            string log = ReadLog("NacCom");
            Assert.Contains("WARN  [L0004] ID出力 [SolnoNix.Tests.LogUtilTest]", log);
            Assert.Contains("WARN  [L9999] 対応するログIDが存在しません。 [引数A] [引数B] [SolnoNix.Tests.LogUtilTest]", log);
            Assert.Contains("System.InvalidOperationException: 例外", log);
            // With the one argument of L0004 omitted, the template is written with {0} unfilled. A
            // separate L0006 WARN entry follows, with LogUtil as its source type.
            Assert.Contains("[L0004] {0}", log);
            Assert.Contains("WARN  [L0006] ログID[L0004]の引数不正です。 [SolnoNix.LogUtil]", log);
        }

        /// <summary>
        /// ロガー名指定の出力は、その名前のファイルに書かれ NacCom には書かれない。
        /// </summary>
        [Fact]
        public void Write_ToNamedLogger_GoesToItsOwnFile()
        {
            LogUtil.Write(LogUtil.LoggerName.UpdateLogger, LogUtil.LogLevel.ERROR, GetType(), "更新出力");
            LogUtil.Write(LogUtil.LoggerName.UpdateLogger, MethodBase.GetCurrentMethod(), "L0004", "更新ID出力");

            string log = ReadLog("UpdateLogger");
            Assert.Contains("ERROR 更新出力 [SolnoNix.Tests.LogUtilTest]", log);
            Assert.Contains("WARN  [L0004] 更新ID出力 [SolnoNix.Tests.LogUtilTest]", log);
            // A word shared by both messages must not appear in NacCom, so named-logger output
            // does not also reach the main file.
            Assert.DoesNotContain("更新", ReadLog("NacCom"));
        }
    }
}
