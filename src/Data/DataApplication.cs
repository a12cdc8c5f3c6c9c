/*
 * Bundles the radio info, 32 channels and system settings that FormMain edits, saves, loads and
 * transfers as one object.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// 程序的全部数据: 对讲机信息, 32个信道, 系统参数
    /// </summary>
    public class DataApplication
    {
        public DataRadioInfo dataRadioInfo = new DataRadioInfo();
        public DataChannelInfo[] dataChannelInfor = new DataChannelInfo[32];
        public DataSystemInfo dataSysInfor = new DataSystemInfo();

        public DataApplication()
        {
            for (int i = 0; i < dataChannelInfor.Length; i++)
            {
                // Filling every slot means a new instance has no null channel.
                dataChannelInfor[i] = new DataChannelInfo();
            }
        }
    }
}
