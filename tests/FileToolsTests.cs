/*
 * Checks FileTools by saving a DataApplication to a temporary XML file and reading it back into a
 * fresh one. Sample sets each radio, channel and system field, and SaveToTemp writes through a
 * FileStream as FormMain does. The tests cover a full round trip, a renamed root, a cut-short
 * file, an absent file, older files lacking the last system attributes, and the off text that new
 * channels take from the UI language.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using CPS_NoneDisplay.Data;
using Xunit;

namespace CPS_NoneDisplay.Tests
{
    public class FileToolsTests
    {
        static string SaveToTemp(DataApplication dat)
        {
            string path = Path.GetTempFileName();
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                // Save must return true here, so a failed save stops the test inside the helper
                // rather than at a later read.
                Assert.True(new FileTools().save(fs, dat));
            }
            return path;
        }

        static DataApplication Sample()
        {
            DataApplication dat = new DataApplication();
            dat.dataRadioInfo.Model = 7;
            // The two trailing NUL characters are expected to be gone after the round trip, which
            // compares against "SN1234".
            dat.dataRadioInfo.SerialNumber = "SN1234\0\0";
            dat.dataRadioInfo.SoftwareVersion = "V2.01";
            dat.dataRadioInfo.FrequencyBand = 3;
            dat.dataRadioInfo.Embeddedinformation = "hello radio";
            dat.dataRadioInfo.JmpFreq = 1;
            // Values built from i differ per channel, so channels swapped or shifted in the file
            // fail the per-channel comparison.
            for (int i = 0; i < 32; i++)
            {
                DataChannelInfo ch = dat.dataChannelInfor[i];
                ch.ChannelID = "ch" + i;
                ch.RxFreq = "400." + i;
                ch.TxFreq = "410." + i;
                ch.RxCtsDcs = "67.0";
                ch.TxCtsDcs = "D023N";
                ch.PowerMode = 1;
                ch.BandWide = 0;
                ch.ScanAdd = 1;
                ch.BusyLock = 1;
                ch.JmpFreq = 1;
                ch.Detected_Code = 100 + i;
            }
            DataSystemInfo s = dat.dataSysInfor;
            s.Sql = 9; s.Voice = 0; s.ToT = 3; s.Save = 1; s.Scanmode = 2; s.ProgramPwd = "123456";
            s.VoxLv = 4; s.VoxDelay = 5; s.Tail = 1; s.Beep = 0; s.Jmp = 1; s.Pd = 1; s.AutoOff = 2;
            s.Testjump = 1; s.StandByLed = 0; s.PowerOnCh = 7; s.TxTone = 1;
            s.PF1Short = 3; s.PF1Long = 4; s.PF2Short = 5; s.PF2Long = 6; s.PF3Short = 7; s.PF3Long = 8;
            return dat;
        }

        [Fact]
        public void SaveThenReadRestoresEveryStoredValue()
        {
            DataApplication saved = Sample();
            DataApplication loaded = new DataApplication();
            string path = SaveToTemp(saved);

            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            Assert.Equal("AT", doc.DocumentElement.Name);
            Assert.Equal(32, doc.GetElementsByTagName("信道数据").Count);

            Assert.True(new FileTools().read(path, loaded));

            DataRadioInfo r = loaded.dataRadioInfo;
            Assert.Equal(new object[] { 7, "SN1234", "V2.01", 3, "hello radio", 1 },
                new object[] { r.Model, r.SerialNumber, r.SoftwareVersion, r.FrequencyBand, r.Embeddedinformation, r.JmpFreq });
            for (int i = 0; i < 32; i++)
            {
                DataChannelInfo a = saved.dataChannelInfor[i], b = loaded.dataChannelInfor[i];
                Assert.Equal(new object[] { a.ChannelID, a.RxFreq, a.TxFreq, a.RxCtsDcs, a.TxCtsDcs, a.PowerMode, a.BandWide, a.ScanAdd, a.BusyLock, a.JmpFreq, a.Detected_Code },
                    new object[] { b.ChannelID, b.RxFreq, b.TxFreq, b.RxCtsDcs, b.TxCtsDcs, b.PowerMode, b.BandWide, b.ScanAdd, b.BusyLock, b.JmpFreq, b.Detected_Code });
            }
            DataSystemInfo s = loaded.dataSysInfor;
            // The positions follow the property list below: Sql 9, Voice 0, ToT 3 and so on up to
            // TxTone 1, as set in Sample.
            Assert.Equal(new object[] { 9, 0, 3, 1, 2, "123456", 4, 5, 1, 0, 1, 1, 2, 1, 0, 7, 1 },
                new object[] { s.Sql, s.Voice, s.ToT, s.Save, s.Scanmode, s.ProgramPwd, s.VoxLv, s.VoxDelay, s.Tail, s.Beep, s.Jmp, s.Pd, s.AutoOff, s.Testjump, s.StandByLed, s.PowerOnCh, s.TxTone });
            Assert.Equal(new[] { 3, 4, 5, 6, 7, 8 },
                new[] { s.PF1Short, s.PF1Long, s.PF2Short, s.PF2Long, s.PF3Short, s.PF3Long });
        }

        [Fact]
        public void FileWithoutSignatureChangesNothing()
        {
            string path = SaveToTemp(Sample());
            // Only the root tags are renamed, so the file stays well-formed XML; read must still
            // refuse it and leave the fresh defaults: an empty serial number, Sql 5 and an empty
            // RxFreq.
            File.WriteAllText(path, File.ReadAllText(path).Replace("<AT>", "<XX>").Replace("</AT>", "</XX>"));
            DataApplication dat = new DataApplication();

            Assert.False(new FileTools().read(path, dat));

            Assert.Equal("", dat.dataRadioInfo.SerialNumber);
            Assert.Equal(5, dat.dataSysInfor.Sql);
            Assert.Equal("", dat.dataChannelInfor[0].RxFreq);
        }

        [Fact]
        public void BrokenFileReturnsFalseAndLeavesDataUntouched()
        {
            string path = SaveToTemp(Sample());
            string text = File.ReadAllText(path);
            // 对讲机信息 已完整, 文件在信道列表中断开
            File.WriteAllText(path, text.Substring(0, text.IndexOf("<信道数据")) + "<信道数据 <<");
            DataApplication dat = new DataApplication();

            Assert.False(new FileTools().read(path, dat));
            // A path that does not exist must also give false rather than throw.
            Assert.False(new FileTools().read(Path.Combine(Path.GetTempPath(), "no-such-file.xml"), dat));

            Assert.Equal("", dat.dataRadioInfo.SerialNumber);
            // Sample's band is 3, so 0 shows that the fresh value survived.
            Assert.Equal(0, dat.dataRadioInfo.FrequencyBand);
        }

        /// <summary>
        /// In the first case the last four system attributes are removed, and read must give 0, 0,
        /// 1, 0; in the second only TxTone is removed, so 1, 0 and 7 come from the file and TxTone
        /// falls back to 0.
        /// </summary>
        [Theory]
        [InlineData(new[] { "测频跳频", "待机指示灯", "开机信道号", "发射提示音" }, 0, 0, 1, 0)]
        [InlineData(new[] { "发射提示音" }, 1, 0, 7, 0)]
        public void OlderFileGetsFallbacksForMissingTrailingSettings(string[] missing, int testjump, int standByLed, int powerOnCh, int txTone)
        {
            string path = SaveToTemp(Sample());
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement sys = (XmlElement)doc.GetElementsByTagName("系统参数")[0];
            foreach (string name in missing)
            {
                sys.RemoveAttribute(name);
            }
            doc.Save(path);
            DataApplication dat = new DataApplication();
            // TxTone is preset to 1, so the expected 0 proves that read writes a fallback rather
            // than keeping the old value.
            dat.dataSysInfor.TxTone = 1;

            Assert.True(new FileTools().read(path, dat));

            DataSystemInfo s = dat.dataSysInfor;
            // AutoOff, which Sample sets to 2 and which is never removed, must still come through
            // in both cases.
            Assert.Equal(new[] { 2, testjump, standByLed, powerOnCh, txTone },
                new[] { s.AutoOff, s.Testjump, s.StandByLed, s.PowerOnCh, s.TxTone });
        }

        [Fact]
        public void NewChannelsTakeTheOffTextOfTheInterfaceLanguage()
        {
            // The culture is changed on the running thread and restored in finally, so later tests
            // on that thread keep their UI language.
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
                // Channel 0 under Chinese and channel 31 under English cover the first and last
                // slot, each from a DataApplication built after the switch.
                Assert.Equal("关", new DataApplication().dataChannelInfor[0].RxCtsDcs);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Off", new DataApplication().dataChannelInfor[31].TxCtsDcs);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
