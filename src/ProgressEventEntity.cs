/*
 * Declares shared types with no logic: a callback that takes one integer, and enums for a protocol
 * variant, numbered result codes, handshake, read and write states, a sub-audio kind and a
 * direction. None of them holds state.
 */
namespace CPS_NoneDisplay
{
    public delegate void ChangeTextHandler(int value);
}

namespace CPS_NoneDisplay.Data
{
    enum PROTOCOL_TYPE
    { 
        TYPE1,
        TYPE2
    }

    /// <summary>
    /// Each value is set explicitly from 0 to 6, so casting a stored integer back gives the same
    /// member even if the members are reordered.
    /// </summary>
    public enum RESULT_STATE
    {
        /// <summary>
        /// 成功
        /// </summary>
        SUCCESS = 0,
        /// <summary>
        /// 非法的通讯数据
        /// </summary>
        ILLEGAL_DATA = 1,
        /// <summary>
        /// 非法机型
        /// </summary>
        ILLEAGE_MODEL = 2,
        /// <summary>
        /// 非法密码
        /// </summary>
        ILLEAGE_PWD = 3,
        /// <summary>
        /// 连接失败
        /// </summary>
        FAIL = 4,
        /// <summary>
        /// 非法频段
        /// </summary>
        ILLEAGE_FREDBAND = 5,
        /// <summary>
        /// 校验码错误
        /// </summary>
        CHECK_ERROR = 6
    }

    /// <summary>
    /// These members have no explicit values, so each takes its position from 0; inserting a member
    /// shifts every later number.
    /// </summary>
    public enum STATE
    {
        STATE_HANDSHAKE1,
        STATE_HANDSHAKE2,
        STATE_HANDSHAKE3,

        STATE_OLD_HANDSHAKE4,
        STATE_OLD_HANDSHAKE5,

        STATE_NEW_HANDSHAKE4,
        STATE_NEW_HANDSHAKE5,


        STATE_OLD_READ1,
        STATE_OLD_READ2,
        STATE_OLD_READ3,
        STATE_OLD_READ4,

        STATE_NEW_READ1,
        STATE_NEW_READ2,
        STATE_NEW_READ3,
        STATE_NEW_READ4,

        STATE_OLD_WRITE1,
        STATE_OLD_WRITE2,
        STATE_OLD_WRITE3,
        STATE_OLD_WRITE4,

        STATE_NEW_WRITE1,
        STATE_NEW_WRITE2,
        STATE_NEW_WRITE3,
        STATE_NEW_WRITE4
    }

    enum SUBAUDIO_TYPE
    {
        CTCSS,
        CDCSS
    }

    public enum WRIFREQ_DIR
    {
        DIR_READ,
        DIR_WRITE
    }
}
