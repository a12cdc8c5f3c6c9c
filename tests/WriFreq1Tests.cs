using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CPS_NoneDisplay.Data;
using RadioStandIn;
using Xunit;

namespace CPS_NoneDisplay.Tests
{
    // 所有测试共用一条串口线 (stubs/cable.sh), 不能并行
    [Collection("cable")]
    public class WriFreq1Tests
    {
        /// <summary>
        /// The radio is stopped in finally after the program port closes, which frees both ends for
        /// the next call; the Radio object and its Memory outlive Stop, so a write and a later read
        /// share data.
        /// </summary>
        static RESULT_STATE Transfer(Radio radio, DataRadioInfo data, WRIFREQ_DIR dir, out DataRadioInfo read)
        {
            radio.Start(Environment.GetEnvironmentVariable("RADIO_PORT"));
            MySerialPort sp = new MySerialPort();
            try
            {
                sp.PortName = "/dev/ttyUSB9";
                sp.Open();
                WriFreq1 wf = new WriFreq1(sp, data, dir);
                RESULT_STATE ret = wf.DoIt1();
                read = wf.bufForData;
                return ret;
            }
            finally
            {
                sp.Close();
                radio.Stop();
            }
        }

        // 只应答握手的对讲机: 应答分两次发出, 中间停 5 ms, 之后不再应答
        static RESULT_STATE HandshakeOnly(bool echo, string model)
        {
            SerialPort radioEnd = new SerialPort(Environment.GetEnvironmentVariable("RADIO_PORT"));
            MySerialPort sp = new MySerialPort();
            try
            {
                // With a 5 s timeout, a program that never sends the handshake makes Read throw
                // instead of blocking.
                radioEnd.ReadTimeout = 5000;
                radioEnd.Open();
                radioEnd.DiscardInBuffer();
                sp.PortName = "/dev/ttyUSB9";
                sp.Open();
                WriFreq1 wf = new WriFreq1(sp, new DataRadioInfo(), WRIFREQ_DIR.DIR_READ);
                Task<RESULT_STATE> run = Task.Run(() => wf.DoIt1());
                byte[] cmd = new byte[12];
                // Read may return fewer bytes than asked, so the loop runs until all 12 bytes of
                // the handshake frame are in.
                for (int n = 0; n < cmd.Length; )
                {
                    n += radioEnd.Read(cmd, n, cmd.Length - n);
                }
                // With a 7-character model this answer is 16 bytes, and its second byte 0x0E is
                // that length less 2, matching the frame form the stub's reader uses.
                byte[] answer = Encoding.ASCII.GetBytes("$\x0E\x01" + model + "\x02V3.10");
                if (echo)
                {
                    radioEnd.Write(cmd, 0, cmd.Length);
                }
                radioEnd.Write(answer, 0, 4);
                Thread.Sleep(5);
                radioEnd.Write(answer, 4, answer.Length - 4);
                // The 5 s bound turns a DoIt1 that never returns into a test failure instead of a
                // hung run.
                Assert.True(run.Wait(5000), "DoIt1 did not return");
                return run.Result;
            }
            finally
            {
                sp.Close();
                radioEnd.Close();
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WriteThenReadReturnsWhatWasWritten(bool echo)
        {
            Radio radio = new Radio { Version = "V2.07", Echo = echo };
            DataRadioInfo info = new DataRadioInfo { SerialNumber = "SN0000000042", Embeddedinformation = "hello radio", JmpFreq = 1, FrequencyBand = 2 };
            DataRadioInfo read;

            // Both transfers use the same Radio, so the read sees the memory the write just
            // filled.
            Assert.Equal(RESULT_STATE.SUCCESS, Transfer(radio, info, WRIFREQ_DIR.DIR_WRITE, out read));
            Assert.Equal(RESULT_STATE.SUCCESS, Transfer(radio, new DataRadioInfo(), WRIFREQ_DIR.DIR_READ, out read));

            // info never sets SoftwareVersion, so the expected V2.07 is the radio's own Version.
            Assert.Equal(new object[] { "SN0000000042", "hello radio", 1, 2, "V2.07" },
                new object[] { read.SerialNumber, read.Embeddedinformation, read.JmpFreq, read.FrequencyBand, read.SoftwareVersion });
        }

        [Fact]
        public void RadioWithAnotherKeyRefusesTheTransfer()
        {
            DataRadioInfo read;
            Assert.Equal(RESULT_STATE.ILLEAGE_PWD, Transfer(new Radio { Key = "OTHER" }, new DataRadioInfo(), WRIFREQ_DIR.DIR_READ, out read));
        }

        [Fact]
        public void RadioOfAnotherModelIsRefused()
        {
            DataRadioInfo read;
            Assert.Equal(RESULT_STATE.ILLEAGE_MODEL, Transfer(new Radio { Model = "B02-PMX" }, new DataRadioInfo(), WRIFREQ_DIR.DIR_READ, out read));
        }

        [Fact]
        public void EchoedHandshakeWhoseAnswerArrivesInPiecesIsStillChecked()
        {
            Assert.Equal(RESULT_STATE.ILLEAGE_MODEL, HandshakeOnly(true, "B02-PMX"));
        }

        [Fact]
        public void RadioThatNeverAnswersTheKeyEndsInFail()
        {
            // The model matches the default Radio's, yet nothing follows the handshake; DoIt1 must
            // give up with FAIL inside the 5 s wait.
            Assert.Equal(RESULT_STATE.FAIL, HandshakeOnly(false, "A01-PMW"));
        }
    }
}
