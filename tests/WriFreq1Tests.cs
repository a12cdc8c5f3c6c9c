using System;
using CPS_NoneDisplay.Data;
using RadioStandIn;
using Xunit;

namespace CPS_NoneDisplay.Tests
{
    // 所有测试共用一条串口线 (stubs/cable.sh), 不能并行
    [Collection("cable")]
    public class WriFreq1Tests
    {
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

        [Fact]
        public void WriteThenReadReturnsWhatWasWritten()
        {
            Radio radio = new Radio { Version = "V2.07" };
            DataRadioInfo info = new DataRadioInfo { SerialNumber = "SN0000000042", Embeddedinformation = "hello radio", JmpFreq = 1, FrequencyBand = 2 };
            DataRadioInfo read;

            Assert.Equal(RESULT_STATE.SUCCESS, Transfer(radio, info, WRIFREQ_DIR.DIR_WRITE, out read));
            Assert.Equal(RESULT_STATE.SUCCESS, Transfer(radio, new DataRadioInfo(), WRIFREQ_DIR.DIR_READ, out read));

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
    }
}
