using CPS_NoneDisplay.Data;

namespace CPS_NoneDisplay
{
    class FormSystemInfo
    {
        // 系统参数, 与 FormMain 的 DataApplication 为同一对象
        public static DataSystemInfo systemInfoDat = null;
    }
}
