/*
 * Reads or writes four 8-byte rows at addresses 992 to 1016 of a radio over a serial port: the
 * serial number, the band and hopping flag, and a 16-character text. DoIt1 first runs handShake.
 * From the layout of the reply, handShake works out whether an echo of each command comes back
 * ahead of the radio's answer, and records those echo lengths as offsets for every later reply. It
 * then checks the model, parses version and band, and sends the key command. Next, new_readInfo1
 * or new_writeInfo1 steps through the rows and ends with a finish command that must be
 * acknowledged with 0x06. Every step is a value of the shared state field, advanced by a polling
 * loop on the caller's thread, while a 200 ms timer counts down timesForRetry, resends the
 * handshake, scans other COM ports when the handshake goes unanswered, and otherwise ends the run
 * by clearing flagTransmitting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Timers;

namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// The polling loops on the caller's thread and the timer's Elapsed handler, which
    /// System.Timers.Timer raises on a thread-pool thread, communicate only through the plain
    /// fields state, flagRetry, timesForRetry and flagTransmitting. Progress and results stay in
    /// instance fields after DoIt1 returns.
    /// </summary>
    class WriFreq1
    {
        #region 
        MySerialPort sP;
        System.Timers.Timer timer;          // 接收数据超时， 超时源触发接收函数
        /// <summary>
        /// Static, so shared by all instances. handShake sets it to 0 and the timer's port scan
        /// moves it past each index it tries, so within one handShake the scan tries each index of
        /// the port list at most once, resuming where the previous scan stopped.
        /// </summary>
        static int pIdx = 0;                // COM口搜索中


        /// <summary>
        /// Enabled is set here, so ticking starts in the constructor, before DoIt1, and Elapsed
        /// fires every 200 ms until DoIt1's finally stops it. The timer.Start() calls in handShake
        /// find it already enabled.
        /// </summary>
        private void TimerInit()
        {
            timer = new System.Timers.Timer();
            timer.Interval = 200;
            timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            timer.AutoReset = true;
            timer.Enabled = true;
        }
        #endregion

        byte counts = 0x00;

        bool reply_has_echo = true;
        /// <summary>
        /// 区分进度条是前半段还是后半段
        /// </summary>
        public int progressV = 96;//初始值为96，共192


        // 握手指令长度
        int handshake_cmd_len = 0;

        // 读写指令长度
        int read_cmd_total_len = 0;
        /// <summary>
        /// Each echo length is zero in single-port mode and the command's length plus one in
        /// two-port mode. The reply positions below are written as a fixed index plus the length,
        /// so the same code serves both modes. All of them stay zero until handShake sets them.
        /// </summary>
        int read_checkkey_cmd_len = 0;
        int read_finish_cmd_len = 0;

        int write_cmd_total_len = 0;
        int write_checkkey_cmd_len = 0;
        int write_finish_cmd_len = 0;

        /// <summary>
        /// Bytes 4 and 5 hold the row address, high byte first. read_cmd2 starts at 0x03E0, which
        /// is 992, the initial eepAddr1, and new_readInfo1 rewrites these two bytes as it moves on.
        /// read_cmd is only read for its length, 7, the same as read_cmd2's.
        /// </summary>
        byte[] read_cmd = { 0x24, 0x05, 0x01, 0x52, 0x00, 0x00, 0x08 };     // 读0000 0007
        byte[] read_cmd2 = { 0x24, 0x05, 0x01, 0x52, 0x03, 0xe0, 0x08 };    // 读03E0 03E7
        byte[] buf1 = new byte[8];
        /// <summary>
        /// Sent raw with sp.Write, not through Composition_Package. In two-port mode the echo ahead
        /// of the reply is therefore exactly handshake.Length, 12 bytes, and handshake_cmd_len gets
        /// no extra byte, unlike the other lengths.
        /// </summary>
        byte[] handshake = { 0x24, 0x0A, 0x01, 0x02, 0x43, 0x4F, 0x4E, 0x4E, 0x45, 0x43, 0x54, 0x02 };
        /// <summary>
        /// Bytes 4 to 9 form the key field. Where radioinfo1 is not 1, handShake overwrites it with
        /// the password and zero padding. These arrays are fields, so an overwritten key stays in
        /// them for later sends by the same object.
        /// </summary>
        public byte[] checkkey_read = { 0x24, 0x08, 0x01, 0x52, 0x58, 0x59, 0x40, 0x31, 0x36, 0x00 };
        byte[] checkkey_write = { 0x24, 0x08, 0x01, 0x57, 0x58, 0x59, 0x40, 0x31, 0x36, 0x00 };
        /// <summary>
        /// Sent after the last row. The row loops return true only when the reply to one of these
        /// carries 0x06 at the ack position.
        /// </summary>
        byte[] read_finish_cmd = { 0x24, 0x05, 0x01, 0x52, 0x45, 0x4E, 0x44 };
        byte[] write_finish_cmd = { 0x24, 0x05, 0x01, 0x57, 0x45, 0x4E, 0x44 };
        /// <summary>
        /// Template copied over write_cmd after each acknowledged row, putting 0xFF back into data
        /// bytes 7 to 14. Bytes 4 and 5 are rewritten with the address before every send, so the
        /// zeros here are never sent.
        /// </summary>
        byte[] write_cmd_blank = { 0x24, 
                        0x0D, 
                        0x01, 
                        0x57, 
                        0x00, 
                        0x00, 
                        0x08, 
                        0xFF, 
                        0xFF, 
                        0xFF, 
                        0xFF, 
                        0xFF, 
                        0xFF, 
                        0xFF, 
                        0xFF 
            };
        /// <summary>
        /// Working frame that the write loops fill in place, with the address in bytes 4 and 5 and
        /// the row data in bytes 7 to 14. Its Length, 15, also sets write_cmd_total_len, so in
        /// two-port mode the echo of the 16-byte packaged frame is skipped.
        /// </summary>
        byte[] write_cmd = { 0x24, 
                        0x0D, 
                        0x01, 
                        0x57, 
                        0x00, 
                        0x00, 
                        0x08, 
                        0xFF, 
                        0xFF, 
                        0xFF, 
                        0xFF, 
                        0xFF, 
                        0xFF, 
                        0xFF, 
                        0xFF 
            };
        byte[] TableHandShake1 = { 0x50, 0x52, 0x4F, 0x47, 0x52, 0x41, 0x4D, 0x23 };
        byte[] TableHandShake2 = { 0x49, 0x4E, 0x46, 0x4F, 0x52, 0x41, 0x4D, 0x23 };
        byte[] TableHandShake3 = { 0x52, 0x02, 0xF0, 0x06 };
        byte[] TableEndCommunication = { 0x45, 0x4E, 0x44, 0x23 };
        /// <summary>
        /// Every Read call in this class starts at index 0 and takes all pending bytes, so the
        /// array holds only the latest read, with stale bytes beyond it. The handshake reply read
        /// in STATE_HANDSHAKE2 is still here in STATE_HANDSHAKE3 and STATE_NEW_HANDSHAKE4, which
        /// take the model, version and band from it.
        /// </summary>
        byte[] bufForReceiveData = new byte[0xCE];//接受缓冲区设置大小为206
        /// <summary>
        /// Target of every parse: version, band, serial number, hopping flag and text. Public so
        /// the caller can collect a read's results after DoIt1.
        /// </summary>
        public DataRadioInfo bufForData = null;
        /// <summary>
        /// The caller's object. It supplies the values that are written and the band that
        /// checkFreqBand compares against.
        /// </summary>
        private DataRadioInfo appData = null;
        public ushort eepAddr = 0;                // 当前地址
        /// <summary>
        /// Address of the current row. Both read and write loops start from its value, step by 8
        /// and stop after 1016, so a run from 992 covers 992, 1000, 1008 and 1016. DoIt1 never sets
        /// it back to 992.
        /// </summary>
        public ushort eepAddr1=992;
        int numOfChannel = 0;
        //readInfo1
        int radioinfo1 = 0;

        MySerialPort sp = null;

        public WRIFREQ_DIR opDir = WRIFREQ_DIR.DIR_READ;
        /// <summary>
        /// Current step. The polling loops read and advance it, and the timer puts it back to
        /// STATE_HANDSHAKE1 when a handshake reply is late or after the port scan opens a port.
        /// handShake never sets it itself, so it relies on starting here, as a new object does.
        /// </summary>
        public STATE state = STATE.STATE_HANDSHAKE1;
        /// <summary>
        /// Keeps every polling loop running. It is cleared on success, in some failure branches,
        /// and by the timer when retries run out, which is the only way a stalled loop exits.
        /// </summary>
        public bool flagTransmitting = false;
        /// <summary>
        /// Set by the timer while it handles a tick; no loop does any work while it is true. It
        /// stays true beyond one tick only while the timer scans ports or after retries are spent.
        /// </summary>
        bool flagRetry = false;
        /// <summary>
        /// Ticks left before the timer gives up. Each step that makes progress resets it, to 5 in
        /// most steps and to 3 in the key step. With 200 ms ticks, a value of 5 leaves 800 to 1000
        /// ms for a reply.
        /// </summary>
        int timesForRetry = 5;
        /// <summary>
        /// Set to 1 by checkFreqBand and never cleared in this class, so once set it stays set for
        /// the object's life.
        /// </summary>
        int freqBandMismatch = 0;
        int jmp = 0;
        /// <summary>
        /// 区分进度条是前半段还是后半段
        /// </summary>
        public int totel1 = 100;// 前半段读或写返回的总字节数  
        public int totel2 = 96;// 后半段读或写返回的总字节数

        /// <summary>
        /// 读，写，是前半段还是后半段
        /// </summary>
        public int totel = 0;//

        /// <summary>
        /// Chooses where results go from dir. A read keeps the caller's object only as appData and
        /// parses into a new bufForData. A write uses the caller's object for both, so the version
        /// parsed during the handshake is stored into it. In both cases the timer starts ticking
        /// here.
        /// </summary>
        public WriFreq1(MySerialPort sP,DataRadioInfo data, 
            WRIFREQ_DIR dir)
        {
            this.sp = sP;

            // 读信息时, 创建新信息
            if (dir == WRIFREQ_DIR.DIR_READ)
            {
                this.appData = data;
                bufForData = new DataRadioInfo();
                this.opDir = WRIFREQ_DIR.DIR_READ;
            }
            // 写信息时, 显示ＩＤ .. 
            else
            {
                this.bufForData = data;
                this.appData = data;
                this.opDir = WRIFREQ_DIR.DIR_WRITE;
            }
            
            TimerInit();
        }

        // 计算异或校验
        byte xorChecksum(byte[] buf, int offset, int len)
        {
            // Starts from buf[offset] and XORs in each following byte up to and including index
            // len, so len is the last index taken rather than a count. Example: buf {0x24, 0x05,
            // 0x01} with offset 0 and len 2 gives 0x24 ^ 0x05 ^ 0x01 = 0x20.
            byte p = buf[offset];
            for (int i = offset + 1; i < (len + 1); i++)
            {
                p ^= buf[i];
            }
            return p;
        }
        /// <summary>
        /// 处理返回数据格式
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        static string ToHexString(byte[] bytes)
        {
            // Writes two uppercase hex digits per byte with no separator, so {0x24, 0x0A} becomes
            // "240A"; a null array gives an empty string. Passing bufForReceiveData formats the
            // whole 206-byte array, stale bytes included, as 412 characters.
            string hexString = string.Empty;
            if (bytes != null)
            {
                StringBuilder strB = new StringBuilder();

                for (int i = 0; i < bytes.Length; i++)
                {
                    strB.Append(bytes[i].ToString("X2"));
                }
                hexString = strB.ToString();
            }
            return hexString;
        }

        /// <summary>
        /// Runs one transfer and maps it to a RESULT_STATE. Handshake error codes pass through
        /// unchanged, and a row exchange ending in the finish ack gives SUCCESS. A row loop that
        /// ends without that ack gives FAIL, and any exception gives ILLEGAL_DATA. The timer is
        /// stopped on every exit.
        /// </summary>
        public RESULT_STATE DoIt1()
        {
            RESULT_STATE retValue = RESULT_STATE.SUCCESS;
            // With radioinfo1 at 1, the key step sends checkkey_read or checkkey_write as they
            // stand, without the stored password.
            this.radioinfo1 = 1;
            // Must be true before the loops run. Each loop exits only by returning or when this
            // flag is cleared.
            flagTransmitting = true;

            try
            {
                if (retValue == RESULT_STATE.SUCCESS)
                {
                    // 2 握手
                    retValue = handShake() ;
                    if (retValue == RESULT_STATE.SUCCESS)
                    {
                        // 3 读写
                        if (opDir == WRIFREQ_DIR.DIR_READ)
                        {
                            // The row loop has cases only for its own states, so without this
                            // assignment it would just wait until the timer ended the run.
                            state = STATE.STATE_NEW_READ1;
                            if (new_readInfo1() == true)
                            {
                                return RESULT_STATE.SUCCESS;
                            }
                            else
                            {
                                return RESULT_STATE.FAIL;
                            }
                        }
                        else
                        {
                            state = STATE.STATE_NEW_WRITE1;
                            if (new_writeInfo1() == true)
                            {
                                return RESULT_STATE.SUCCESS;
                            }
                            else
                            {
                                return RESULT_STATE.FAIL;
                            }
                        }
                    }
                    else
                    {
                        return retValue;
                    }
                }
                else
                {
                    return retValue;
                }
            }
            catch
            {
                // Any exception in the exchange ends here, whether it comes from the port or from
                // indexing past an array, for instance a password longer than six bytes.
                return RESULT_STATE.ILLEGAL_DATA;
            }
            finally
            {
                // 传输结束, 停止超时定时器
                timer.Stop();
            }
        }

        /// <summary>
        /// Drives STATE_HANDSHAKE1 through STATE_NEW_HANDSHAKE5 and returns SUCCESS when the key
        /// command is acknowledged. ILLEAGE_MODEL, ILLEAGE_FREDBAND or ILLEAGE_PWD come back from
        /// the matching check. FAIL comes back when flagTransmitting is cleared by the timer,
        /// either because retries ran out or because no port opened. Along the way it fixes the
        /// echo lengths that the row loops depend on.
        /// </summary>
        private RESULT_STATE handShake()
        {
            // Gives five ticks per port before the timer starts scanning; the scan begins at the
            // first name in the port list.
            timesForRetry = 5;
            pIdx = 0;

            // 简单验证回码
            int checkkey_cmd_len = 0;
            // Local, so each handShake call looks for a fresh frame start in STATE_NEW_HANDSHAKE5.
            int frame_start_found = 0;
            // Unlike the row loops, this loop has no branch that clears flagRetry. It idles while
            // the timer holds the flag, which is how the port scan pauses it.
            while (flagTransmitting)
            {

                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_HANDSHAKE1:
                            // The handshake goes out raw. While the reply is late, each timer tick
                            // moves the state back here and it is sent again, about five times per
                            // port before the scan starts.
                            sp.Write(handshake, 0, handshake.Length);
                            state = STATE.STATE_HANDSHAKE2;
                            flagRetry = false;
                            timer.Start();
                            break;
                        case STATE.STATE_HANDSHAKE2:
                            // In two-port mode the 12-byte echo plus a reply of at least 16 bytes
                            // makes 28. The branch below handles 16 to 27 bytes, the case without
                            // an echo.
                            if(sp.BytesToRead >= 28)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);


                                // Two-port test: bytes 4 to 10 must equal handshake bytes 4 to 10,
                                // which shows the echo came back. The reply must then open at
                                // index 12 with 0x24, followed by 0x0F or 0x0E.
                                if ((this.bufForReceiveData[4] == 0x43) &&
                                    (this.bufForReceiveData[5] == 0x4F) &&
                                    (this.bufForReceiveData[6] == 0x4E) &&
                                    (this.bufForReceiveData[7] == 0x4E) &&
                                    (this.bufForReceiveData[8] == 0x45) &&
                                    (this.bufForReceiveData[9] == 0x43) &&
                                    (this.bufForReceiveData[10] == 0x54) &&
                                    (this.bufForReceiveData[handshake.Length] == 0x24) &&
                                    ((this.bufForReceiveData[1 + handshake.Length] == 0x0F) || (this.bufForReceiveData[1 + handshake.Length] == 0x0E)))
                                {
                                    // 两串口模式
                                    handshake_cmd_len = handshake.Length;

                                    // From here on, every reply offset is shifted by the length of
                                    // the command just sent, because that command comes back
                                    // first. The NEW states that follow send each command
                                    // packaged, with its check byte, so the echo is one byte
                                    // longer than the bare command.
                                    read_cmd_total_len = this.read_cmd.Length + 1;
                                    // Example: read_cmd has 7 bytes, so read_cmd_total_len is 8,
                                    // and a row's first data byte, at index length + 7, lands at
                                    // 15. write_cmd has 15 bytes, which gives 16.
                                    read_checkkey_cmd_len = this.checkkey_read.Length + 1;
                                    read_finish_cmd_len = this.read_finish_cmd.Length + 1;

                                    write_cmd_total_len = this.write_cmd.Length + 1;
                                    write_checkkey_cmd_len = this.checkkey_write.Length + 1;
                                    write_finish_cmd_len = this.write_finish_cmd.Length + 1;


                                    reply_has_echo = true;
                                    state = STATE.STATE_HANDSHAKE3;
                                }
                                else
                                {
                                    String str_hexString = ToHexString(bufForReceiveData);
                                }
                            }
                            else if (sp.BytesToRead >= 16)
                            {
                                // 两串口模式时, 回显之后的应答可能还没收完: 稍等, 收齐28字节的
                                // 留给上面的分支, 不把半条应答读走
                                Thread.Sleep(50);
                                if (sp.BytesToRead >= 28)
                                {
                                    break;
                                }
                                // Fewer than 28 bytes after the pause are taken as a complete
                                // reply with no echo.
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);

                                // Without an echo, the reply itself starts at index 0 with 0x24
                                // and a second byte of 0x0E or 0x0F, the same pair the two-port
                                // test looks for right after the echo.
                                if ((bufForReceiveData[0] == 0x24)
                                    && ((bufForReceiveData[1] == 0x0E) || (bufForReceiveData[1] == 0x0F)))
                                {
                                    // 单串口模式
                                    handshake_cmd_len = 0;

                                    // With no echo, every length is zero, so the same reply
                                    // indexes point straight into the reply.
                                    read_cmd_total_len = 0;
                                    read_checkkey_cmd_len = 0;
                                    read_finish_cmd_len = 0;

                                    write_cmd_total_len = 0;
                                    write_checkkey_cmd_len = 0;
                                    write_finish_cmd_len = 0;

                                    reply_has_echo = false;
                                    state = STATE.STATE_HANDSHAKE3;
                                }
                                else
                                {
                                    // A reply that matches neither layout leaves the state at
                                    // STATE_HANDSHAKE2. The bytes are dropped and the next timer
                                    // tick resends the handshake.
                                    String str_hexString = ToHexString(bufForReceiveData); 
                                }
                            }

                            
                            break;
                        case STATE.STATE_HANDSHAKE3:
                            {
                                // The model name is read from the reply starting at echo length +
                                // 3. If the first comparison fails, a second comparison is made
                                // against com_model1. A mismatch there ends the run with
                                // ILLEAGE_MODEL.
                                int check_model_err = 0;
                                string com_model = "A01-PMW";
                                string com_model1 = "A01-PMW";
                                int old_model = bufForData.Model;
                                byte[] comp_val = System.Text.Encoding.ASCII.GetBytes(com_model);
                                byte[] comp_val1 = System.Text.Encoding.ASCII.GetBytes(com_model1);
                                int comp_size = comp_val.Length;
                                int comp_size1 = comp_val1.Length;
                                
                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                {
                                    if (check_model_err == 0)
                                    {
                                        // The reference string has 7 characters, so the compared
                                        // bytes are 15 to 21 in two-port mode and 3 to 9 in
                                        // single-port mode.
                                        for (int i = handshake_cmd_len + 3; i < (handshake_cmd_len + 3 + comp_size); i++)
                                        {
                                            if (comp_val[i - (handshake_cmd_len + 3)] != bufForReceiveData[i])
                                            {
                                                check_model_err = 1;
                                                break;
                                            }
                                        }
                                        if(check_model_err == 1)
                                        {
                                            for (int i = handshake_cmd_len + 3; i < (handshake_cmd_len + 3 + comp_size1); i++)
                                            {
                                                if (comp_val1[i - (handshake_cmd_len + 3)] != bufForReceiveData[i])
                                                {
                                                    // In read mode a mismatch returns without clearing
                                                    // flagTransmitting. DoIt1 returns the code at once,
                                                    // so the loop is not entered again.
                                                    return RESULT_STATE.ILLEAGE_MODEL;
                                                }
                                            }
                                        }
                                    }
                                    bufForData.Model = old_model;
                                }

                                if (opDir == WRIFREQ_DIR.DIR_WRITE)
                                {
                                    if (check_model_err == 0)
                                    {
                                        for (int i = handshake_cmd_len + 3; i < (handshake_cmd_len + 3 + comp_size); i++)
                                        {
                                            if (comp_val[i - (handshake_cmd_len + 3)] != bufForReceiveData[i])
                                            {
                                                check_model_err = 1;
                                                break;
                                            }
                                        }
                                    }
                                    if (check_model_err == 1)
                                    {
                                        for (int i = handshake_cmd_len + 3; i < (handshake_cmd_len + 3 + comp_size1); i++)
                                        {
                                            if (comp_val1[i - (handshake_cmd_len + 3)] != bufForReceiveData[i])
                                            {
                                                flagTransmitting = false;
                                                return RESULT_STATE.ILLEAGE_MODEL;
                                            }
                                        }
                                    }
                                }
                            }


                            // Drops any unread serial bytes before the key command goes out. The
                            // array still holds the handshake reply that the next state parses.
                            sp.DiscardInBuffer();

                            state = STATE.STATE_NEW_HANDSHAKE4;
                            
                            break;
                        // Does the same work as STATE_NEW_HANDSHAKE4, but with raw writes and six
                        // version bytes instead of five, taken from reply indexes echo length + 11
                        // to echo length + 16.
                        case STATE.STATE_OLD_HANDSHAKE4:
                            System.Text.ASCIIEncoding asc = new System.Text.ASCIIEncoding();
                            byte[] old_version_bytes = new byte[6];
                            for (int i = (this.handshake_cmd_len + 3); i < (this.handshake_cmd_len + 9); i++)
                            {
                                old_version_bytes[i - (this.handshake_cmd_len + 3)] = bufForReceiveData[i + 8];
                            }
                            explainRadioVersion(old_version_bytes);
                            if (this.radioinfo1 == 1)
                            {
                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                {
                                    explainFreqBand(bufForReceiveData);
                                    sp.Write(checkkey_read, 0, checkkey_read.Length);
                                }
                                else
                                {
                                    
                                    checkFreqBand(bufForReceiveData,appData);
                                    sp.Write(checkkey_write, 0, checkkey_write.Length);
                                }
                            }
                            else
                            {
                                // The password text from the system settings is converted to ASCII
                                // for the key field.
                                byte[] pwd_bytes = asc.GetBytes(FormSystemInfo.systemInfoDat.OptPwd);

                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                {
                                    explainFreqBand(bufForReceiveData);
                                    // The password fills the field from byte 4 and zeros pad it to
                                    // six bytes. For example, "1234" fills bytes 4 to 7 and leaves
                                    // bytes 8 and 9 zero.
                                    for (int i = 0; i < pwd_bytes.Length; i++)
                                    {
                                        checkkey_read[i + 4] = pwd_bytes[i];
                                    }

                                    for (int i = 0; i < (6 - pwd_bytes.Length); i++)
                                    {
                                        checkkey_read[pwd_bytes.Length + i + 4] = 0x00;
                                    }
                                    sp.Write(checkkey_read, 0, checkkey_read.Length);
                                }
                                else
                                {
                                    checkFreqBand(bufForReceiveData,appData);
                                    // A write is refused when the band in the radio's reply at
                                    // byte 10 after the echo differs from the band the caller
                                    // wants to write. This check runs only in the password branch.
                                    if (freqBandMismatch == 1)
                                    {
                                        return RESULT_STATE.ILLEAGE_FREDBAND;
                                    }
                                    for (int i = 0; i < pwd_bytes.Length; i++)
                                    {
                                        checkkey_write[i + 4] = pwd_bytes[i];
                                    }
                                    for (int i = 0; i < (6 - pwd_bytes.Length); i++)
                                    {
                                        checkkey_write[pwd_bytes.Length + i + 4] = 0x00;
                                    }
                                    sp.Write(checkkey_write, 0, checkkey_write.Length);
                                }
                            }
                            // The key reply is awaited with five ticks; nothing is resent.
                            this.state = STATE.STATE_OLD_HANDSHAKE5;
                            timesForRetry = 5;
                            this.flagRetry = false;
                            this.timer.Start();
                            break;
                        case STATE.STATE_OLD_HANDSHAKE5:
                            //先验证回码的前３个字符
                            if (opDir == WRIFREQ_DIR.DIR_READ)
                            {
                                checkkey_cmd_len = this.read_checkkey_cmd_len;
                            }
                            else
                            {
                                checkkey_cmd_len = this.write_checkkey_cmd_len;
                            }
                            // Needs the echo plus four bytes. The ack is the fourth byte after the
                            // echo, at index 3 + length.
                            if (sp.BytesToRead >= (4 + checkkey_cmd_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                //验证回码的第 ５个字符
                                if (bufForReceiveData[3 + checkkey_cmd_len] == 0x06)
                                {
                                    timesForRetry = 5;
                                    this.flagRetry = false;
                                    return RESULT_STATE.SUCCESS;
                                }
                                else
                                {
                                    string str_hexString = ToHexString(bufForReceiveData);
                                    flagTransmitting = false;
                                    return RESULT_STATE.ILLEAGE_PWD;
                                }
                            }
                            else
                            {
                                break;
                            }
                        case STATE.STATE_NEW_HANDSHAKE4:
                            System.Text.ASCIIEncoding asc1 = new System.Text.ASCIIEncoding();
                            byte[] new_version_bytes = new byte[6];
                            // The 5 version bytes come from reply index i + 8, that is 11 to 15
                            // after the echo.
                            for (int i = (this.handshake_cmd_len + 3); i < (this.handshake_cmd_len + 8); i++)
                            {
                                new_version_bytes[i - (this.handshake_cmd_len + 3)] = bufForReceiveData[i + 8];
                            }
                            explainRadioVersion(new_version_bytes);
                            // DoIt1 sets radioinfo1 to 1, so in its runs the key arrays go out
                            // unchanged; the password branch below applies otherwise.
                            if (this.radioinfo1 == 1)
                            {
                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                {
                                    explainFreqBand(bufForReceiveData);
                                    WriFreq.Composition_Package(checkkey_read);
                                    // Composition_Package fills WriFreq.send_data_package, and one
                                    // byte more than the command is sent, which matches the +1 in
                                    // the echo lengths.
                                    sp.Write(WriFreq.send_data_package, 0, checkkey_read.Length + 1);
                                }
                                else
                                {

                                    checkFreqBand(bufForReceiveData, appData);
                                    WriFreq.Composition_Package(checkkey_write);
                                    sp.Write(WriFreq.send_data_package, 0, checkkey_write.Length + 1);
                                }
                            }
                            else
                            {
                                // Fills the key field the same way as the raw path: ASCII password
                                // from byte 4, zero padding up to six bytes, and a longer password
                                // runs past the array and throws.
                                byte[] pwd_bytes = asc1.GetBytes(FormSystemInfo.systemInfoDat.OptPwd);

                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                {
                                    explainFreqBand(bufForReceiveData);
                                    for (int i = 0; i < pwd_bytes.Length; i++)
                                    {
                                        checkkey_read[i + 4] = pwd_bytes[i];
                                    }

                                    for (int i = 0; i < (6 - pwd_bytes.Length); i++)
                                    {
                                        checkkey_read[pwd_bytes.Length + i + 4] = 0x00;
                                    }
                                    WriFreq.Composition_Package(checkkey_read);
                                    sp.Write(WriFreq.send_data_package, 0, checkkey_read.Length + 1);
                                }
                                else
                                {
                                    checkFreqBand(bufForReceiveData, appData);
                                    if (freqBandMismatch == 1)
                                    {
                                        return RESULT_STATE.ILLEAGE_FREDBAND;
                                    }
                                    for (int i = 0; i < pwd_bytes.Length; i++)
                                    {
                                        checkkey_write[i + 4] = pwd_bytes[i];
                                    }
                                    for (int i = 0; i < (6 - pwd_bytes.Length); i++)
                                    {
                                        checkkey_write[pwd_bytes.Length + i + 4] = 0x00;
                                    }
                                    WriFreq.Composition_Package(checkkey_write);
                                    sp.Write(WriFreq.send_data_package, 0, checkkey_write.Length + 1);
                                }
                            }
                            this.state = STATE.STATE_NEW_HANDSHAKE5;
                            // The key reply gets three ticks, 400 to 600 ms from this step.
                            timesForRetry = 3;
                            this.flagRetry = false;
                            break;
                        case STATE.STATE_NEW_HANDSHAKE5:
                            {
                                // The frame start 0x24 is taken alone with ReadByte once a byte
                                // has arrived, so the timer can still end the wait. After that,
                                // the rest of the reply is read. The ack test at index 3 + length
                                // is therefore measured from after the 0x24.
                                if (frame_start_found == 0)//三路数据接收
                                {
                                    // ReadByte is called only when a byte is waiting. Any byte
                                    // other than 0x24 is discarded, and the next pass tests the
                                    // following byte.
                                    if((sp.BytesToRead > 0) && (sp.ReadByte() == 0x24))
                                        frame_start_found = 1;
                                }
                                else
                                {
                                    checkkey_cmd_len = 0;
                                    if (opDir == WRIFREQ_DIR.DIR_READ)
                                    {
                                        checkkey_cmd_len = this.read_checkkey_cmd_len;
                                    }
                                    else
                                    {
                                        checkkey_cmd_len = this.write_checkkey_cmd_len;
                                    }
                                    // Example: a two-port read has key length 10 + 1 = 11, so it
                                    // waits for 15 bytes after the 0x24 and tests index 14.
                                    if (sp.BytesToRead >= (4 + checkkey_cmd_len))
                                    {
                                        sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                        //验证回码的第 ５个字符
                                        if (bufForReceiveData[3 + checkkey_cmd_len] == 0x06)
                                        {
                                            timesForRetry = 3;
                                            this.flagRetry = false;
                                            return RESULT_STATE.SUCCESS;
                                        }
                                        else
                                        {
                                            flagTransmitting = false;
                                            return RESULT_STATE.ILLEAGE_PWD;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            // Reached only after the timer clears flagTransmitting, either because retries were
            // spent or because no port from the scan would open.
            return RESULT_STATE.FAIL;
        }

        /// <summary>
        /// 按行读取手台的数据
        /// </summary>
        /// <returns></returns>
        private bool old_readInfo1()
        {


            // Row loop of the raw protocol. It sends read_cmd2 without packaging, waits for 15 +
            // echo length bytes per row instead of 16, and needs 4 + length bytes for the finish
            // reply. Addresses and rows are handled as in new_readInfo1.
            byte[] first_row = new byte[8];
            byte[] second_row = new byte[8];


            while (flagTransmitting)
            {
                if (!flagRetry)
                {

                    switch (state)
                    {
                        case STATE.STATE_OLD_READ1:
                            // read_cmd.Length equals read_cmd2.Length, 7, so the whole read_cmd2
                            // frame is sent.
                            sp.Write(read_cmd2, 0, read_cmd.Length);
                            state = STATE.STATE_OLD_READ2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_OLD_READ2:
                            if (sp.BytesToRead >= (15 + read_cmd_total_len))
                            {
                                // 读一行数据
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);

                                if (eepAddr1 < 1024)
                                {
                                    if (eepAddr1 == 992)
                                    {
                                        for (int i = read_cmd_total_len; i < (8 + read_cmd_total_len); i++)
                                        {
                                            first_row[i - read_cmd_total_len] = bufForReceiveData[i + 7];
                                        }

                                    }
                                    if (eepAddr1 == 1000)
                                    {
                                        for (int i = read_cmd_total_len; i < (8 + read_cmd_total_len); i++)
                                        {
                                            second_row[i - read_cmd_total_len] = bufForReceiveData[i + 7];
                                        }
                                        explainRadioInfo(first_row, second_row);
                                        bufForData.JmpFreq = bufForReceiveData[12 + read_cmd_total_len];
                                    }
                                    if (eepAddr1 == 1008)
                                    {
                                        for (int i = read_cmd_total_len; i < (8 + read_cmd_total_len); i++)
                                        {
                                            first_row[i - read_cmd_total_len] = bufForReceiveData[i + 7];
                                        }
                                    }
                                    else if (eepAddr1 == 1016)
                                    {
                                        for (int i = read_cmd_total_len; i < (8 + read_cmd_total_len); i++)
                                        {
                                            second_row[i - read_cmd_total_len] = bufForReceiveData[i + 7];
                                        }
                                        explainInsertData(first_row, second_row);
                                    }
                                }

                                if (eepAddr1 < 1016)
                                {
                                    eepAddr1 += 8;
                                    read_cmd2[4] = (byte)(eepAddr1 >> 8);
                                    read_cmd2[5] = (byte)(eepAddr1);
                                    state = STATE.STATE_OLD_READ1;
                                }
                                else
                                {
                                    state = STATE.STATE_OLD_READ3;
                                }
                                timesForRetry = 5;
                                flagRetry = false;
                            }

                            break;
                        case STATE.STATE_OLD_READ3:
                            sp.Write(read_finish_cmd, 0, read_finish_cmd.Length);
                            state = STATE.STATE_OLD_READ4;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_OLD_READ4:
                            if (sp.BytesToRead >= (4 + read_finish_cmd_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + read_finish_cmd_len] == 0x06)
                                {
                                    flagTransmitting = false;
                                    return true;
                                }
                                else
                                {
                                    String str_hexString = ToHexString(bufForReceiveData);
                                    // A refused finish is shown in two message boxes, raw hex and
                                    // then ASCII. The state stays STATE_OLD_READ4, so the loop
                                    // waits until the timer ends the run.
                                    MessageBox.Show("发送结束读频指令失败" + str_hexString);
                                    MessageBox.Show(System.Text.Encoding.ASCII.GetString(bufForReceiveData));
                                }
                            }
                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the four rows with packaged commands and returns true only when the finish command
        /// is acknowledged; it returns false once flagTransmitting is cleared. Each reply carries
        /// one row at fixed indexes after the echo, and the rows are combined in pairs: 992 and
        /// 1000 into SerialNumber and JmpFreq, 1008 and 1016 into Embeddedinformation.
        /// </summary>
        private bool new_readInfo1()
        {
            // Declared outside the loop so a row read on one pass is still there when its partner
            // arrives on a later pass.
            byte[] first_row = new byte[8];
            byte[] second_row = new byte[8];
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_NEW_READ1:
                            // read_cmd2 carries the current address in bytes 4 and 5, updated
                            // below after each row.
                            WriFreq.Composition_Package(read_cmd2);
                            sp.Write(WriFreq.send_data_package, 0, read_cmd2.Length + 1);
                            state = STATE.STATE_NEW_READ2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_NEW_READ2:
                            // Waits for the echo plus 16 reply bytes, which is 24 in two-port
                            // mode.
                            if (sp.BytesToRead >= (0x10 + read_cmd_total_len))
                            {
                                // 读一行数据
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);

                                // Holds for every address this loop produces, 992 to 1016.
                                if (eepAddr1 < 1024)
                                {
                                    if (eepAddr1 == 992)
                                    {
                                        for (int i = read_cmd_total_len; i < (8 + read_cmd_total_len); i++)
                                        {
                                            // Row data starts at echo length + 7: indexes 15 to 22
                                            // in two-port mode, 7 to 14 without an echo.
                                            first_row[i - read_cmd_total_len] = bufForReceiveData[i + 7];
                                        }

                                    }
                                    // Rows 992 and 1000 must arrive in this order. first_row, filled
                                    // at 992, is combined here into the 12-character serial
                                    // number.
                                    if (eepAddr1 == 1000)
                                    {
                                        for (int i = read_cmd_total_len; i < (8 + read_cmd_total_len); i++)
                                        {
                                            second_row[i - read_cmd_total_len] = bufForReceiveData[i + 7];
                                        }
                                        explainRadioInfo(first_row, second_row);
                                        // The hopping flag is the sixth byte of row 1000.
                                        bufForData.JmpFreq = bufForReceiveData[12 + read_cmd_total_len];
                                    }
                                    // first_row is reused for the second pair; the serial number
                                    // was already parsed from it at address 1000.
                                    if (eepAddr1 == 1008)
                                    {
                                        for (int i = read_cmd_total_len; i < (8 + read_cmd_total_len); i++)
                                        {
                                            first_row[i - read_cmd_total_len] = bufForReceiveData[i + 7];
                                        }
                                    }
                                    else if (eepAddr1 == 1016)
                                    {
                                        for (int i = read_cmd_total_len; i < (8 + read_cmd_total_len); i++)
                                        {
                                            second_row[i - read_cmd_total_len] = bufForReceiveData[i + 7];
                                        }
                                        explainInsertData(first_row, second_row);
                                    }
                                }

                                // Advances by 8 and stores the address high byte first. For
                                // example, 1000 is 0x03E8, so bytes 4 and 5 become 0x03 and 0xE8.
                                if (eepAddr1 < 1016)
                                {
                                    eepAddr1 += 8;
                                    read_cmd2[4] = (byte)(eepAddr1 >> 8);
                                    read_cmd2[5] = (byte)(eepAddr1);
                                    state = STATE.STATE_NEW_READ1;
                                }
                                else
                                {
                                    // After the row at 1016 the address stays at 1016 and the
                                    // finish command comes next.
                                    state = STATE.STATE_NEW_READ3;
                                }
                                timesForRetry = 5;
                                flagRetry = false;
                            }

                            break;
                        case STATE.STATE_NEW_READ3:
                            WriFreq.Composition_Package(read_finish_cmd);
                            sp.Write(WriFreq.send_data_package, 0, read_finish_cmd.Length + 1);
                            state = STATE.STATE_NEW_READ4;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_NEW_READ4:
                            // Waits for the echo plus five bytes and tests index 3 + length. In
                            // two-port mode the finish command gives 7 + 1 = 8, so 13 bytes are
                            // awaited and index 11 is tested.
                            if (sp.BytesToRead >= (5 + read_finish_cmd_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + read_finish_cmd_len] == 0x06)
                                {
                                    flagTransmitting = false;
                                    return true;
                                }
                                else
                                {
                                    // On a refusal both message boxes show and the state stays
                                    // STATE_NEW_READ4. The input is already drained, so the loop
                                    // waits until the timer clears flagTransmitting and false is
                                    // returned.
                                    String str_hexString = ToHexString(bufForReceiveData);
                                    MessageBox.Show("发送结束读频指令失败" + str_hexString);
                                    MessageBox.Show(System.Text.Encoding.ASCII.GetString(bufForReceiveData));
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Clears the flag so polling resumes on the next pass. The timer resends
                    // nothing outside the handshake, so a lost row reply ends the run once the
                    // retries run out.
                    flagRetry = false;
                }
            }
            return false;
        }

        private bool old_writeInfo1()
        {
            #region writeInfo1
            // Row writer of the raw protocol. It uses the same row layout as new_writeInfo1, but
            // sends frames without packaging and waits for one byte fewer in each reply.
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_OLD_WRITE1:
                            if ((eepAddr1 >= 992) && (eepAddr1 < 1024))
                            {
                                byte[] insert_bytes = setInsertData(this.appData);
                                byte[] serial_bytes = setRadioInfo1(appData);

                                switch (eepAddr1)
                                {
                                    case 992:
                                        int count = 0;
                                        for (; count < 8; count++)
                                        {
                                            write_cmd[count + 4 + 3] = serial_bytes[count];
                                        }
                                        break;
                                    case 1000:
                                        int count1 = 0;
                                        for (; count1 < 4; count1++)
                                        {
                                            write_cmd[count1 + 4 + 3] = serial_bytes[count1 + 8];
                                        }
                                        write_cmd[7 + count1] = (Byte)(this.appData.FrequencyBand);
                                        count1++;
                                        write_cmd[7 + count1] = (Byte)(this.appData.JmpFreq);
                                        break;
                                    case 1008:
                                        int count2 = 0;
                                        for (; count2 < 8; count2++)
                                        {
                                            write_cmd[count2 + 4 + 3] = insert_bytes[count2];
                                        }
                                        break;
                                    case 1016:
                                        int count3 = 8;
                                        for (; count3 < 16; count3++)
                                        {
                                            write_cmd[count3 - 8 + 4 + 3] = insert_bytes[count3];
                                        }
                                        break;
                                }

                            }

                            write_cmd[4] = (byte)(eepAddr1 >> 8);
                            write_cmd[5] = (byte)eepAddr1;

                            // All 15 bytes of write_cmd go out unpackaged.
                            sp.Write(write_cmd, 0, write_cmd.Length);
                            state = STATE.STATE_OLD_WRITE2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_OLD_WRITE2:
                            if (sp.BytesToRead >= (4 + write_cmd_total_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + write_cmd_total_len] == 0x06)
                                {
                                    if (eepAddr1 <= 1008)
                                    {
                                        int count = 0;
                                        for (; count < write_cmd_blank.Length; count++)
                                        {
                                            write_cmd[count] = write_cmd_blank[count];
                                        }

                                        eepAddr1 += 8;
                                        state = STATE.STATE_OLD_WRITE1;
                                    }
                                    else
                                    {
                                        state = STATE.STATE_OLD_WRITE3;
                                    }

                                    timesForRetry = 5;
                                    flagRetry = false;
                                }

                            }
                            break;
                        case STATE.STATE_OLD_WRITE3:
                            sp.Write(write_finish_cmd, 0, write_finish_cmd.Length);
                            state = STATE.STATE_OLD_WRITE4;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_OLD_WRITE4:
                            if (sp.BytesToRead >= (4 + write_finish_cmd_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + write_finish_cmd_len] == 0x06)
                                {
                                    flagTransmitting = false;
                                    return true;
                                }
                                else
                                {
                                    String str_hexString = ToHexString(bufForReceiveData);
                                    MessageBox.Show("发送结束写频指令失败" + str_hexString);
                                    MessageBox.Show(System.Text.Encoding.ASCII.GetString(bufForReceiveData));
                                    state = STATE.STATE_OLD_WRITE4;
                                }
                            }

                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
            #endregion
        }

        /// <summary>
        /// Writes the four rows from appData, one packaged write_cmd per row, and waits for each
        /// ack before moving on; it then sends the finish command and returns true only on the
        /// finish ack. A row that is not acknowledged is not resent: the loop waits until the timer
        /// ends the run and false is returned.
        /// </summary>
        private bool new_writeInfo1()
        {
            #region new_writeInfo1
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_NEW_WRITE1:
                            // Holds for every address this loop reaches, 992 to 1016.
                            if ((eepAddr1 >= 992) && (eepAddr1 < 1024))
                            {
                                // Both buffers are rebuilt from appData for every row. A
                                // SerialNumber longer than 12 ASCII bytes, or text longer than 16,
                                // throws, and DoIt1 then returns ILLEGAL_DATA.
                                byte[] insert_bytes = setInsertData(this.appData);
                                byte[] serial_bytes = setRadioInfo1(appData);

                                switch (eepAddr1)
                                {
                                    case 992:
                                        int count = 0;
                                        for (; count < 8; count++)
                                        {
                                            // Address 992 takes serial number characters 0 to 7
                                            // into data bytes 7 to 14.
                                            write_cmd[count + 4 + 3] = serial_bytes[count];
                                        }
                                        break;
                                    case 1000:
                                        int count1 = 0;
                                        for (; count1 < 4; count1++)
                                        {
                                            write_cmd[count1 + 4 + 3] = serial_bytes[count1 + 8];
                                        }
                                        // Row 1000 holds 4 serial bytes, then the band, then the
                                        // hopping flag. The last two bytes keep the 0xFF fill that
                                        // write_cmd_blank restores.
                                        write_cmd[7 + count1] = (Byte)(this.appData.FrequencyBand);
                                        count1++;
                                        write_cmd[7 + count1] = (Byte)(this.appData.JmpFreq);
                                        break;
                                    case 1008:
                                        int count2 = 0;
                                        for (; count2 < 8; count2++)
                                        {
                                            // Address 1008 takes the first eight bytes of the
                                            // text.
                                            write_cmd[count2 + 4 + 3] = insert_bytes[count2];
                                        }
                                        break;
                                    case 1016:
                                        int count3 = 8;
                                        for (; count3 < 16; count3++)
                                        {
                                            // Address 1016 takes text bytes 8 to 15. count3 runs
                                            // from 8 to 15, so the target index count3 - 8 + 7
                                            // covers 7 to 14.
                                            write_cmd[count3 - 8 + 4 + 3] = insert_bytes[count3];
                                        }
                                        break;
                                }

                            }

                            // Stores the address high byte first. For example, 1016 is 0x03F8,
                            // giving 0x03 and 0xF8.
                            write_cmd[4] = (byte)(eepAddr1 >> 8);
                            write_cmd[5] = (byte)eepAddr1;

                            WriFreq.Composition_Package(write_cmd);
                            // One byte more than write_cmd goes out, 16 bytes in all.
                            sp.Write(WriFreq.send_data_package, 0, write_cmd.Length + 1);
                            state = STATE.STATE_NEW_WRITE2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_NEW_WRITE2:
                            // In two-port mode the echo is 15 + 1 = 16 bytes, so 21 bytes are
                            // awaited and index 19 is tested.
                            if (sp.BytesToRead >= (5+write_cmd_total_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                // A reply without 0x06 changes nothing. The input is drained and
                                // the loop waits for more until the retries run out.
                                if (bufForReceiveData[3 + write_cmd_total_len] == 0x06)
                                {
                                    // Before the address advances, write_cmd is reset from
                                    // write_cmd_blank, which is all 0xFF in the data area. That
                                    // way no bytes from the previous row leak into the next one.
                                    // Rows stop after the one at 1016.
                                    if (eepAddr1 <= 1008)
                                    {
                                        int count = 0;
                                        for (; count < write_cmd_blank.Length; count++)
                                        {
                                            write_cmd[count] = write_cmd_blank[count];
                                        }

                                        eepAddr1 += 8;
                                        state = STATE.STATE_NEW_WRITE1;
                                    }
                                    else
                                    {
                                        // The row at 1016 was the last one, so the finish command
                                        // is next.
                                        state = STATE.STATE_NEW_WRITE3;
                                    }

                                    timesForRetry = 5;
                                    flagRetry = false;
                                }

                            }
                            break;
                        case STATE.STATE_NEW_WRITE3:
                            WriFreq.Composition_Package(write_finish_cmd);
                            sp.Write(WriFreq.send_data_package, 0, write_finish_cmd.Length + 1);
                            state = STATE.STATE_NEW_WRITE4;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_NEW_WRITE4:
                            // Same wait as the read finish: the echo plus five bytes, with the ack
                            // at index 3 + length.
                            if (sp.BytesToRead >= (5 + write_finish_cmd_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + write_finish_cmd_len] == 0x06)
                                {
                                    flagTransmitting = false;
                                    return true;
                                }
                                else
                                {
                                    String str_hexString = ToHexString(bufForReceiveData);
                                    MessageBox.Show("发送结束写频指令失败" + str_hexString);
                                    MessageBox.Show(System.Text.Encoding.ASCII.GetString(bufForReceiveData));
                                    state = STATE.STATE_NEW_WRITE4;
                                }
                            }

                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
            #endregion
        }

        /// <summary>
        /// Builds Embeddedinformation from two 8-byte rows. Each row contributes bytes up to its
        /// first byte outside 0x20 to 0x7E. count is set to 8 before the second row, wherever the
        /// first loop stopped, so bytes after an early stop in the first row stay zero. The length
        /// is 8 plus the printable run of the second row: a full first row and a second row with 3
        /// printable bytes give 11 characters.
        /// </summary>
        void explainInsertData(byte[] data1, byte[] data2)
        {
            int count;
            string str = "";
            byte[] text_bytes = new byte[16];
            System.Text.ASCIIEncoding asc = new System.Text.ASCIIEncoding();
            count = 0;
            for (; count < 8; count++)
            {
                if (data1[count] < 0x20 || data1[count] > 0x7e)
                {
                    text_bytes[count] = 0x00;
                    break;
                }
                text_bytes[count] = data1[count];
            }
            count = 8;
            for (; count < 16; count++)
            {
                if (data2[count - 8] < 0x20 || data2[count - 8] > 0x7e)
                {
                    break;
                }
                text_bytes[count] = data2[count - 8];
            }
            if (count > 0)
            {
                str = asc.GetString(text_bytes, 0, count);
            }
            bufForData.Embeddedinformation = str;
        }

        /// <summary>
        /// Turns up to six printable bytes into SoftwareVersion, stopping at the first byte outside
        /// 0x20 to 0x7E. If the first byte is already outside that range, count is 0 and the
        /// version becomes an empty string. When called from STATE_NEW_HANDSHAKE4 the sixth byte is
        /// always 0, so at most five characters result.
        /// </summary>
        void explainRadioVersion(byte[] data)
        {
            int count;
            string str = "";
            byte[] text_bytes = new byte[16];
            System.Text.ASCIIEncoding asc = new System.Text.ASCIIEncoding();
            count = 0;
            for (; count < 6; count++)
            {
                if (data[count] < 0x20 || data[count] > 0x7e)
                {
                    text_bytes[count] = 0x00;
                    break;
                }
                text_bytes[count] = data[count];
            }
            if (count > 0)
            {
                str = asc.GetString(text_bytes, 0, count);
            }
            bufForData.SoftwareVersion = str;
        }

        /// <summary>
        /// Stores the band byte at echo length + 10 only when it is 0 to 3; any other value leaves
        /// FrequencyBand unchanged. The byte test &gt;= 0 always holds.
        /// </summary>
        void explainFreqBand(byte[] data)
        {
            if (data[handshake_cmd_len + 10] >= 0 && data[handshake_cmd_len + 10] < 4)
            {
                bufForData.FrequencyBand = data[handshake_cmd_len + 10];
            }
        }

        /// <summary>
        /// Works like explainFreqBand, but reads the fixed index 11 with no echo offset and accepts
        /// values 0 to 3.
        /// </summary>
        void JmpFreq(byte[] data)
        {
            if (data[11] >= 0 && data[11] < 4)
            {
                bufForData.JmpFreq = data[11];
            }
        }

        /// <summary>
        /// Builds SerialNumber from eight bytes of the first row and four of the second, each part
        /// stopping at its first byte outside 0x20 to 0x7E. count jumps to 8 before the second
        /// part, so the string has 8 characters plus the printable run of the second part, 12 at
        /// most.
        /// </summary>
        void explainRadioInfo(byte[] data1, byte[] data2)
        {
            int count;
            string str = "";
            byte[] text_bytes = new byte[16];
            System.Text.ASCIIEncoding asc = new System.Text.ASCIIEncoding();
            count = 0;
            for (; count < 8; count++)
            {
                if (data1[count] < 0x20 || data1[count] > 0x7e)
                {
                    break;
                }
                text_bytes[count] = data1[count];
            }
            count = 8;
            for (; count < 12; count++)
            {
                if (data2[count - 8] < 0x20 || data2[count - 8] > 0x7e)
                {
                    break;
                }
                text_bytes[count] = data2[count - 8];
            }
            if (count > 0)
            {
                str = asc.GetString(text_bytes, 0, count);
            }
            bufForData.SerialNumber = str;
        }

        /// <summary>
        /// Parses the text as a double, multiplies by 1,000,000 and stores the result low byte
        /// first. Example: "438.5" gives 438500000 = 0x1A22FAA0, so the bytes are A0, FA, 22, 1A.
        /// Text that does not parse, or null, gives four 0xFF bytes.
        /// </summary>
        byte[] caculateFreqForTx(string freq)
        {
            byte[] freqTemp = new byte[4];
            UInt32 mat;
            try
            {
                double temp = double.Parse(freq);

                mat = (UInt32)(temp * 1000000);
                freqTemp[3] = (byte)((mat >> 24) & 0xff);
                freqTemp[2] = (byte)((mat >> 16) & 0xff);
                freqTemp[1] = (byte)((mat >> 8) & 0xff);
                freqTemp[0] = (byte)(mat & 0xff);
            }
            catch
            {
                freqTemp[0] = 0xff;
                freqTemp[1] = 0xff;
                freqTemp[2] = 0xff;
                freqTemp[3] = 0xff;
            }
            return freqTemp;
        }
        /// <summary>
        /// Packs a tone or code text into two bytes. For the 'D' form, "D023N" packs digits 0, 2
        /// and 3 as 0x023, so byte 0 is 0x23 and byte 1 is 0x80. Any fifth character other than 'N'
        /// sets 0xC0 instead of 0x80.
        /// </summary>
        byte[] caculateSubAudio(string strDat)//根据亚音频的值转换成IC格式的值
        {
            byte[] subAudio = new byte[2];
            // Only 5-character texts starting with 'D' take this path. strDat[0] is read before
            // the length test, so an empty string throws.
            if ((strDat[0] == 'D') && (strDat.Length == 5))//指定码计算
            {
                int hundred = int.Parse(strDat[1].ToString());
                int decade = int.Parse(strDat[2].ToString());
                int unit = int.Parse(strDat[3].ToString());

                int numberInt = (hundred << 8) | (decade << 4) | unit;
                if (strDat[4] == 'N')
                {
                    subAudio[1] = (byte)(((byte)(numberInt >> 8)) | 0x80);
                    subAudio[0] = (byte)(numberInt);
                }
                else
                {
                    subAudio[1] = (byte)(((byte)(numberInt >> 8)) | 0xC0);
                    subAudio[0] = (byte)(numberInt);
                }
            }
            else if ((strDat != "OFF") && (strDat != "Off") && (strDat != "关"))//普通数据计算
            {
                // Removes the character at Length - 2 and stores the number as BCD. Example:
                // "88.5" loses its '.', giving 885, so byte 0 is 0x85 and byte 1 is 0x08; "123.0"
                // gives 1230, stored as 0x30 and 0x12. The text therefore needs exactly one digit
                // after the point.
                int len = strDat.Length - 2;
                strDat = strDat.Remove(len, 1);
                ushort temp = ushort.Parse(strDat);
                byte bit0, bit1, bit2, bit3;//一共四个位,每位四个bit
                bit0 = (byte)((temp) % 10);
                bit1 = (byte)((temp % 100) / 10);
                bit2 = (byte)((temp % 1000) / 100);
                bit3 = (byte)((temp) / 1000);

                subAudio[0] = (byte)((bit1 << 4) | (bit0));
                subAudio[1] = (byte)((bit3 << 4) | (bit2));
            }
            else//没有亚音
            {
                // Each of the three "off" spellings gives 0xFF in both bytes.
                subAudio[0] = 0xff;
                subAudio[1] = 0xff;
            }
            return subAudio;
        }

        /// <summary>
        /// Puts the ASCII bytes of Embeddedinformation into a zero-filled 16-byte buffer. Shorter
        /// text leaves zeros after it, non-ASCII characters become '?', and longer text throws.
        /// </summary>
        byte[] setInsertData(DataRadioInfo data)
        {

            byte[] tmpBuf = new byte[16];

            System.Text.ASCIIEncoding asc = new System.Text.ASCIIEncoding();
            byte[] temp = asc.GetBytes(data.Embeddedinformation);
            for (int i = 0; i < temp.Length; i++)
            {
                tmpBuf[i] = temp[i];
            }
            return tmpBuf;
        }

        /// <summary>
        /// Does the same for SerialNumber in a 12-byte buffer, which gives the 8 + 4 bytes the rows
        /// at 992 and 1000 take.
        /// </summary>
        byte[] setRadioInfo1(DataRadioInfo data)
        {

            byte[] tmpBuf = new byte[12];

            System.Text.ASCIIEncoding asc = new System.Text.ASCIIEncoding();
            byte[] temp = asc.GetBytes(data.SerialNumber);
            for (int i = 0; i < temp.Length; i++)
            {
                tmpBuf[i] = temp[i];
            }
            return tmpBuf;
        }

        /// <summary>
        /// Compares the reply's band byte at echo length + 10 with appData's band. Only a mismatch
        /// writes the flag, and nothing resets it.
        /// </summary>
        void checkFreqBand(byte[] buffer, DataRadioInfo data)
        {
            if (buffer[handshake_cmd_len + 10] != (byte)(data.FrequencyBand))
            {
                freqBandMismatch = 1;
            }
        }

        void CloseComPort()
        {
            // Closes the port only when it is open, so the port scan can call this whatever state
            // the port is in.
            if (sp.IsOpen)
                sp.Close();
        }

        /// <summary>
        /// Applies fixed settings, 9600 baud, 8 data bits, no parity, one stop bit, with DTR and
        /// RTS on, and reports whether Open succeeded. Any exception from Open counts as failure.
        /// </summary>
        bool ConfigComPort(string pName)
        {
            sp.PortName = pName;
            sp.BaudRate = 9600;
            sp.DataBits = 8;
            sp.Parity = System.IO.Ports.Parity.None;
            sp.StopBits = StopBits.One;
            sp.WriteBufferSize = 1024;
            sp.ReadBufferSize = 1024;
            sp.DtrEnable = true;
            sp.RtsEnable = true;
            try
            {
                sp.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Handles each 200 ms tick and ignores ticks while flagRetry is set. Otherwise it counts
        /// timesForRetry down. Above zero, it only sends the flow back to resend the handshake when
        /// the state is STATE_HANDSHAKE2. At zero during the handshake wait it scans ports, and at
        /// zero anywhere else it ends the run.
        /// </summary>
        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The port list is fetched on every tick, though only the scan uses it.
            String[] portNames = System.IO.Ports.SerialPort.GetPortNames();
            if (!flagRetry)
            {
                flagRetry = true;
                // Example: after a step sets 5, the fifth tick brings it to 0.
                if (--timesForRetry == 0)
                {
                    // 握手时.. 过了超时.. COM不通..
                    if (state == STATE.STATE_HANDSHAKE2)
                    {
                        // Closes the current port before trying names from pIdx onward.
                        CloseComPort();
                        while ((pIdx < portNames.Length) && flagRetry)
                        {
                            // A port that fails to open is passed over, and the next one is
                            // tried at once. flagRetry stays true until one opens, so the
                            // handshake loop waits meanwhile.
                            if (ConfigComPort(portNames[pIdx++]))
                            {
                                timesForRetry = 5;
                                flagRetry = false;
                                state = STATE.STATE_HANDSHAKE1;
                            }
                        }
                        // flagRetry still being true means no remaining port opened, so the run
                        // ends and handShake returns FAIL.
                        if (flagRetry)
                        {
                            flagTransmitting = false;
                        }
                    }
                    else
                    {
                        // Outside the handshake wait nothing is resent; running out of ticks
                        // simply stops the loop, which then returns FAIL or false.
                        flagTransmitting = false;
                    }
                }
                else
                {
                    if (state == STATE.STATE_HANDSHAKE2)
                    {
                        state = STATE.STATE_HANDSHAKE1;// 从第一步继续执行
                    }
                    // Cleared within the same tick, so a loop that happens to see flagRetry set
                    // skips only one pass.
                    flagRetry = false;
                }
            }
        }
    }
}
