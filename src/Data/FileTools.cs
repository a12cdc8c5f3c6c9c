/*
 * Saves the full radio configuration to XML and loads it back. save writes one root element
 * containing an empty marker element, a radio info element, a list of 32 channel elements, and a
 * system block with parameter, PF key and measuring-code elements, storing each value as an
 * attribute. read walks every node, dispatches on the node name, and reads attributes by position
 * into a scratch DataApplication. Only if the root name was seen does read copy those values into
 * the caller's object, so a failed or unsigned load leaves the caller's data as it was.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// Holds no state beyond the name tables, which nothing here modifies, so one instance can be
    /// reused for any number of saves and reads.
    /// </summary>
    class FileTools
    {
        // 架构数据
        // 定义各节点的名字
        #region 节点名
        private string[] nodeRadioInfo = {
                                                 "对讲机信息",
                                                 "型号",
                                                 "序列号",
                                                 "版本号",
                                                 "频率范围",
                                                 "嵌入信息",
                                               "跳频模式",
                                                 "通讯协议"
                                             };

        /// <summary>
        /// Index 0 is the channel element name and indices 1 to 11 are its attribute names in write
        /// order. Because read finds attribute k at position k, nodeOfChannel[k+1] pairs with
        /// GetAttribute(k).
        /// </summary>
        private string[] nodeOfChannel = {
                                                 "信道数据",
                                                 "信道号",
                                                 "接收频率",
                                                 "发射频率",
                                                 "亚音解码",
                                                 "亚音编码",
                                                 "发射功率",
                                                 "宽窄带",
                                                 "扫描添加",
                                                 "繁忙锁定",
                                               "跳频",
                                               "测码"
                                             };

        /// <summary>
        /// Three groups, each with its element name at [0] and attribute names after it.
        /// saveSystemInfo writes [0][1..17] and [1][1..6] as attributes, while group [2]
        /// contributes only its element name. read's switch repeats the [0] names as literals, so
        /// renaming an element means changing both places.
        /// </summary>
        private string[][] nodeOfSystemInfo ={
                                                     new string[]{"系统参数",//系统参数头
                                                                     "静噪等级",
                                                                     "语音播报",
                                                                     "发射超时",
                                                                     "省电功能",
                                                                     "扫描模式",
                                                                     "编程密码",
                                                                     "声控等级",
                                                                     "声控延时",
                                                                     "尾音消除",
                                                                     "提示音",
                                                                     "跳频",
                                                                    "判断",
                                                                    "自动关机",
                                                                    "测频跳频" ,
                                                                    "待机指示灯",
                                                        "开机信道号",
                                                                   "发射提示音"},

                                            new string[]{"可编程按键",//可编程按键头
                                                                     "可编程按键1_短按",
                                                                     "可编程按键1_长按",
                                                                     "可编程按键2_短按",
                                                                     "可编程按键2_长按",
                                                                     "可编程按键3_短按",
                                                                     "可编程按键3_长按"},

                                             new string[]{"测频码数据",//测频码
                                                                     "信道1_测频码1",
                                                                     "信道1_测频码2",
                                                                     "信道2_测频码1",
                                                                     "信道2_测频码2",
                                                                     "信道3_测频码1",
                                                                     "信道3_测频码2",
                                                                     "信道4_测频码1",
                                                                     "信道4_测频码2",
                                                                     "信道5_测频码1",
                                                                     "信道5_测频码2",
                                                                     "信道6_测频码1",
                                                                     "信道6_测频码2",
                                                                     "信道7_测频码1",
                                                                     "信道7_测频码2",
                                                                     "信道8_测频码1",
                                                                     "信道8_测频码2",
                                                                     "信道9_测频码1",
                                                                     "信道9_测频码2",
                                                                     "信道10_测频码1",
                                                                     "信道10_测频码2",
                                                                     "信道11_测频码1",
                                                                     "信道11_测频码2",
                                                                     "信道12_测频码1",
                                                                     "信道12_测频码2",
                                                                     "信道13_测频码1",
                                                                     "信道13_测频码2",
                                                                     "信道14_测频码1",
                                                                     "信道14_测频码2",
                                                                     "信道15_测频码1",
                                                                     "信道15_测频码2",
                                                                     "信道16_测频码1",
                                                                     "信道16_测频码2"},
                                                                    };

        /// <summary>
        /// The root element name. read treats any node with this name as the signature that allows
        /// the loaded data to be applied.
        /// </summary>
        private const string theNameOfCompany = "AT";

        #endregion
        // 保存文件
        public bool save(Stream path,DataApplication dat)
        {
            // Stays false unless every section is written without an exception.
            bool ret = false;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Puts each attribute on its own line. XML readers ignore whitespace between
            // attributes, so this only changes how the file looks.
            settings.NewLineOnAttributes = true;

            // CloseOutput keeps its default of false, so closing this writer leaves the caller's
            // stream open and the caller must dispose of it.
            XmlWriter xWri = XmlWriter.Create(path,settings); 

            try
            {
                // 开始一个文档
                xWri.WriteStartDocument();
                // This root element is never ended explicitly; XmlWriter.Close closes any elements
                // still open.
                xWri.WriteStartElement(theNameOfCompany);//签名

                // Writes an empty element named nodeRadioInfo[7], with the string "True" passed as
                // its namespace URI. read matches this name and takes nothing from it.
                xWri.WriteStartElement(nodeRadioInfo[7], (true).ToString());
                xWri.WriteEndElement();

                // 存储对讲机信息
                saveRadioInfo(xWri, dat.dataRadioInfo);

                // 存储信道参数
                saveChannelInfo(xWri, dat.dataChannelInfor);

                // 存储系统参数
                saveSystemInfo(xWri, dat.dataSysInfor);

            
                // Reached only after all three sections have finished writing.
                ret = true;
            }
            catch
            {
                // Any exception ends the save, such as a channel array shorter than 32 or an
                // invalid character in a string. Whatever was already written stays in the stream.
                ret = false;
            }

            // Runs on both paths, so buffered output is flushed and open elements, including the
            // root, are closed.
            xWri.Close();
            

            return ret;
        }

        // 保存对讲机信息
        private void saveRadioInfo(XmlWriter xWri, DataRadioInfo dat)
        {
            // Writes one empty element with six attributes in the order read expects: attribute
            // position k holds the value named by nodeRadioInfo[k+1].
            xWri.WriteStartElement(nodeRadioInfo[0]);

            xWri.WriteAttributeString(nodeRadioInfo[1], dat.Model.ToString());
            // Trailing NUL characters are trimmed because XmlWriter rejects that character by
            // default. A NUL inside the text would still throw.
            xWri.WriteAttributeString(nodeRadioInfo[2], dat.SerialNumber.TrimEnd((char)0));
            xWri.WriteAttributeString(nodeRadioInfo[3], dat.SoftwareVersion);
            xWri.WriteAttributeString(nodeRadioInfo[4], dat.FrequencyBand.ToString());
            xWri.WriteAttributeString(nodeRadioInfo[5], dat.Embeddedinformation.TrimEnd((char)0));
            xWri.WriteAttributeString(nodeRadioInfo[6], dat.JmpFreq.ToString());

            xWri.WriteEndElement();  
        }

        // 保存信道信息
        private void saveChannelInfo(XmlWriter xWri, DataChannelInfo[] dat)
        {
            // read matches no case for this wrapper element's name, so it skips the wrapper and
            // reads only the channel elements inside it.
            xWri.WriteStartElement("信道参数列表");

            // A fixed count of 32. dat needs at least 32 entries or indexing throws and save
            // returns false, and any entries past 32 are not written.
            for (Int32 i = 0; i < 32; i++)
            { 
                // Each channel is an empty element with 11 attributes, so read sees it exactly
                // once, as a start node that carries its attributes.
                xWri.WriteStartElement(nodeOfChannel[0]);

                xWri.WriteAttributeString(nodeOfChannel[1], dat[i].ChannelID);
                xWri.WriteAttributeString(nodeOfChannel[2], dat[i].RxFreq);
                xWri.WriteAttributeString(nodeOfChannel[3], dat[i].TxFreq);
                xWri.WriteAttributeString(nodeOfChannel[4], dat[i].RxCtsDcs.ToString());
                xWri.WriteAttributeString(nodeOfChannel[5], dat[i].TxCtsDcs.ToString());
                xWri.WriteAttributeString(nodeOfChannel[6], dat[i].PowerMode.ToString());
                xWri.WriteAttributeString(nodeOfChannel[7], dat[i].BandWide.ToString());
                xWri.WriteAttributeString(nodeOfChannel[8], dat[i].ScanAdd.ToString());
                xWri.WriteAttributeString(nodeOfChannel[9], dat[i].BusyLock.ToString());
                xWri.WriteAttributeString(nodeOfChannel[10], dat[i].JmpFreq.ToString());
                // Only these eleven properties are saved. Detected_Code_Type, the measuring-code
                // strings and the other channel options are not in the file, so a reload leaves
                // their in-memory values as they are.
                xWri.WriteAttributeString(nodeOfChannel[11], dat[i].Detected_Code.ToString());

                xWri.WriteEndElement(); 
            }
            xWri.WriteEndElement(); 
        }

        // 保存系统参数
        private void saveSystemInfo(XmlWriter xWri, DataSystemInfo dat)
        {
            // read matches no case for this container element's name, but it does match the three
            // child elements.
            xWri.WriteStartElement("系统参数配置信息");

            // Seventeen attributes, read back at positions 0 to 16. read treats positions 13 to 16
            // as optional, so any new attribute must go after them or older files will shift.
            xWri.WriteStartElement(nodeOfSystemInfo[0][0]);//系统参数1
            xWri.WriteAttributeString(nodeOfSystemInfo[0][1], dat.Sql.ToString());           
            xWri.WriteAttributeString(nodeOfSystemInfo[0][2], dat.Voice.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][3], dat.ToT.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][4], dat.Save.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][5], dat.Scanmode.ToString());
            // Trailing NULs are trimmed for the same reason as in saveRadioInfo.
            xWri.WriteAttributeString(nodeOfSystemInfo[0][6], dat.ProgramPwd.TrimEnd((char)0));
            xWri.WriteAttributeString(nodeOfSystemInfo[0][7], dat.VoxLv.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][8], dat.VoxDelay.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][9], dat.Tail.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][10], dat.Beep.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][11], dat.Jmp.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][12], dat.Pd.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][13], dat.AutoOff.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][14], dat.Testjump.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][15], dat.StandByLed.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][16], dat.PowerOnCh.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[0][17], dat.TxTone.ToString());

            
            xWri.WriteEndElement();

            // Six PF codes, read back at positions 0 to 5 in this same order.
            xWri.WriteStartElement(nodeOfSystemInfo[1][0]);//可编程按键
            xWri.WriteAttributeString(nodeOfSystemInfo[1][1], dat.PF1Short.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[1][2], dat.PF1Long.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[1][3], dat.PF2Short.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[1][4], dat.PF2Long.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[1][5], dat.PF3Short.ToString());
            xWri.WriteAttributeString(nodeOfSystemInfo[1][6], dat.PF3Long.ToString());

            xWri.WriteEndElement();

            // Written with no attributes, and read's matching case takes nothing from it, so
            // Frequency_Measuring_Code_Table is not stored in the file.
            xWri.WriteStartElement(nodeOfSystemInfo[2][0]);//测频码数据

            xWri.WriteEndElement();



            // Closes the container element; the root stays open until save calls Close.
            xWri.WriteEndElement();
        }

        // 读取信道文件
        public bool read(String path, DataApplication dat)
        {
            // A scratch target: parsing fills this object, and the caller's dat is touched only
            // after the whole file has parsed and the signature was seen.
            DataApplication currentClass = new DataApplication();
            XmlReader xRea = null;

            try
            {
                // The index of the next channel slot, advanced once per channel element in file
                // order.
                Int32 currentFlag = 0;
                // Set whenever a node carries the root signature name.
                bool mark = false;
                // If parsing throws, the outer catch closes this reader.
                xRea = XmlReader.Create(path);

                // Visits every node, including end tags, whitespace and the XML declaration. Their
                // names either match no case or, for the root end tag, just set mark again.
                while (xRea.Read())
                {
                    // A start tag and its end tag have the same Name. A data element written with
                    // a separate end tag would therefore hit its case twice, and the second
                    // GetAttribute call would throw because end tags carry no attributes.
                    String node = xRea.Name;
                    // 通过节点标识，读取信道数据
                    switch (node)
                    {
                        case theNameOfCompany:
                            mark = true;
                            break;
                        case "通讯协议":
                            break;
                        case "对讲机信息": //读取对讲机信息
                            // Attributes are taken by position in save's order. A missing position
                            // throws, as does Int32.Parse on non-numeric text, and either ends the
                            // read with false.
                            currentClass.dataRadioInfo.Model = Int32.Parse(xRea.GetAttribute(0));
                            currentClass.dataRadioInfo.SerialNumber = xRea.GetAttribute(1);
                            currentClass.dataRadioInfo.SoftwareVersion = xRea.GetAttribute(2);
                            currentClass.dataRadioInfo.FrequencyBand = Int32.Parse(xRea.GetAttribute(3));
                            currentClass.dataRadioInfo.Embeddedinformation = xRea.GetAttribute(4);
                            currentClass.dataRadioInfo.JmpFreq = Int32.Parse(xRea.GetAttribute(5));
                            break;
                        case "信道数据": // 读取信道数据
                            // Channel elements beyond the array's length make this indexing throw,
                            // so read returns false. If the file has fewer than 32 channels, the
                            // remaining scratch slots keep their fresh values, and the copy loop
                            // below still applies them.
                            currentClass.dataChannelInfor[currentFlag].ChannelID = xRea.GetAttribute(0);
                            currentClass.dataChannelInfor[currentFlag].RxFreq = xRea.GetAttribute(1);
                            currentClass.dataChannelInfor[currentFlag].TxFreq = xRea.GetAttribute(2);
                            currentClass.dataChannelInfor[currentFlag].RxCtsDcs = xRea.GetAttribute(3);
                            currentClass.dataChannelInfor[currentFlag].TxCtsDcs = xRea.GetAttribute(4);
                            currentClass.dataChannelInfor[currentFlag].PowerMode = Int32.Parse(xRea.GetAttribute(5));
                            currentClass.dataChannelInfor[currentFlag].BandWide = Int32.Parse(xRea.GetAttribute(6)); 
                            currentClass.dataChannelInfor[currentFlag].ScanAdd = Int32.Parse(xRea.GetAttribute(7)); 
                            currentClass.dataChannelInfor[currentFlag].BusyLock = Int32.Parse(xRea.GetAttribute(8));
                            currentClass.dataChannelInfor[currentFlag].JmpFreq = Int32.Parse(xRea.GetAttribute(9));
                            currentClass.dataChannelInfor[currentFlag].Detected_Code = Int32.Parse(xRea.GetAttribute(10));
                            // Advanced only after all of this channel's fields have parsed. An
                            // exception abandons the whole read anyway.
                            currentFlag++;
                            break;
                        case "系统参数": // 读取系统参数
                            currentClass.dataSysInfor.Sql = Int32.Parse(xRea.GetAttribute(0));
                            currentClass.dataSysInfor.Voice = Int32.Parse(xRea.GetAttribute(1));
                            currentClass.dataSysInfor.ToT = Int32.Parse(xRea.GetAttribute(2));
                            currentClass.dataSysInfor.Save = Int32.Parse(xRea.GetAttribute(3));
                            currentClass.dataSysInfor.Scanmode = Int32.Parse(xRea.GetAttribute(4));
                            currentClass.dataSysInfor.ProgramPwd = xRea.GetAttribute(5);
                            currentClass.dataSysInfor.VoxLv = Int32.Parse(xRea.GetAttribute(6));
                            currentClass.dataSysInfor.VoxDelay = Int32.Parse(xRea.GetAttribute(7));
                            currentClass.dataSysInfor.Tail = Int32.Parse(xRea.GetAttribute(8));
                            currentClass.dataSysInfor.Beep = Int32.Parse(xRea.GetAttribute(9));
                            currentClass.dataSysInfor.Jmp = Int32.Parse(xRea.GetAttribute(10));
                            currentClass.dataSysInfor.Pd = Int32.Parse(xRea.GetAttribute(11));
                            currentClass.dataSysInfor.AutoOff = Int32.Parse(xRea.GetAttribute(12));
                            // Positions 13 to 15 may be absent from files with fewer attributes.
                            // GetAttribute throws for a missing position, and the catch sets all
                            // three values together. For example, a file with 13 attributes loads
                            // Testjump 0, StandByLed 0 and PowerOnCh 1.
                            try
                            {
                                currentClass.dataSysInfor.Testjump = Int32.Parse(xRea.GetAttribute(13));
                                currentClass.dataSysInfor.StandByLed = Int32.Parse(xRea.GetAttribute(14));
                                currentClass.dataSysInfor.PowerOnCh = Int32.Parse(xRea.GetAttribute(15));
                            }
                            catch (Exception)
                            {
                                // This also resets Testjump when only position 14 or 15 is
                                // missing, even if position 13 parsed.
                                currentClass.dataSysInfor.Testjump = 0;
                                currentClass.dataSysInfor.StandByLed = 0;
                                currentClass.dataSysInfor.PowerOnCh = 1;

                            }
                           
                            // A separate try, so a file with positions 13 to 15 but no position 16
                            // keeps those three values and only TxTone falls back to 0.
                            try
                            {
                                currentClass.dataSysInfor.TxTone = Int32.Parse(xRea.GetAttribute(16));
                            }
                            catch (Exception)
                            {
                                currentClass.dataSysInfor.TxTone = 0;

                            }
                          
                            break;
                        // The measuring-code element carries nothing to read.
                        case "测频码数据":
                            break;
                        case "可编程按键":
                            // Positions 0 to 5 follow the PF order written by saveSystemInfo.
                            currentClass.dataSysInfor.PF1Short = Int32.Parse(xRea.GetAttribute(0));
                            currentClass.dataSysInfor.PF1Long = Int32.Parse(xRea.GetAttribute(1));
                            currentClass.dataSysInfor.PF2Short = Int32.Parse(xRea.GetAttribute(2));
                            currentClass.dataSysInfor.PF2Long = Int32.Parse(xRea.GetAttribute(3));
                            currentClass.dataSysInfor.PF3Short = Int32.Parse(xRea.GetAttribute(4));
                            currentClass.dataSysInfor.PF3Long = Int32.Parse(xRea.GetAttribute(5));
                            break;
                        default:
                            break;
                    }

                }

                // Closes the reader on success; the catch below handles the failure path.
                xRea.Close();
                // Without the root signature element a well-formed XML file changes nothing, and
                // read returns false.
                if (mark)
                {
                    // Each field is copied one by one. A property added to the file format must
                    // also be added here, or it is parsed into the scratch object and then
                    // dropped.
                    dat.dataRadioInfo.Model = currentClass.dataRadioInfo.Model;
                    dat.dataRadioInfo.SerialNumber = currentClass.dataRadioInfo.SerialNumber;
                    dat.dataRadioInfo.SoftwareVersion = currentClass.dataRadioInfo.SoftwareVersion;
                    dat.dataRadioInfo.FrequencyBand = currentClass.dataRadioInfo.FrequencyBand;
                    dat.dataRadioInfo.JmpFreq = currentClass.dataRadioInfo.JmpFreq;
                    dat.dataRadioInfo.Embeddedinformation = currentClass.dataRadioInfo.Embeddedinformation;
                    // Copies all 32 channel slots, so both arrays need at least 32 entries.
                    for (Int32 i = 0; i < 32; i++)
                    {
                        dat.dataChannelInfor[i].ChannelID = currentClass.dataChannelInfor[i].ChannelID;
                        dat.dataChannelInfor[i].RxFreq = currentClass.dataChannelInfor[i].RxFreq;
                        dat.dataChannelInfor[i].TxFreq = currentClass.dataChannelInfor[i].TxFreq;
                        dat.dataChannelInfor[i].RxCtsDcs = currentClass.dataChannelInfor[i].RxCtsDcs;
                        dat.dataChannelInfor[i].TxCtsDcs = currentClass.dataChannelInfor[i].TxCtsDcs;
                        dat.dataChannelInfor[i].PowerMode = currentClass.dataChannelInfor[i].PowerMode;
                        dat.dataChannelInfor[i].BandWide = currentClass.dataChannelInfor[i].BandWide;
                        dat.dataChannelInfor[i].ScanAdd = currentClass.dataChannelInfor[i].ScanAdd;
                        dat.dataChannelInfor[i].BusyLock = currentClass.dataChannelInfor[i].BusyLock;
                        dat.dataChannelInfor[i].JmpFreq = currentClass.dataChannelInfor[i].JmpFreq;
                        // Only the properties that were read are copied, so every other property
                        // on dat's channels keeps its current value.
                        dat.dataChannelInfor[i].Detected_Code = currentClass.dataChannelInfor[i].Detected_Code;

                    }

                    // These copies are independent of each other, so their order does not matter;
                    // LowBattAlarm, Emphasis and the scan options are not among them.
                    dat.dataSysInfor.Sql = currentClass.dataSysInfor.Sql;
                    dat.dataSysInfor.Jmp = currentClass.dataSysInfor.Jmp;
                    dat.dataSysInfor.StandByLed = currentClass.dataSysInfor.StandByLed;
                    dat.dataSysInfor.Testjump = currentClass.dataSysInfor.Testjump;
                    dat.dataSysInfor.Pd = currentClass.dataSysInfor.Pd;
                    dat.dataSysInfor.Voice = currentClass.dataSysInfor.Voice;
                    dat.dataSysInfor.ToT = currentClass.dataSysInfor.ToT;
                    dat.dataSysInfor.PowerOnCh = currentClass.dataSysInfor.PowerOnCh;
                    dat.dataSysInfor.AutoOff = currentClass.dataSysInfor.AutoOff;
                    dat.dataSysInfor.Save = currentClass.dataSysInfor.Save;
                    dat.dataSysInfor.Scanmode = currentClass.dataSysInfor.Scanmode;
                    dat.dataSysInfor.ProgramPwd = currentClass.dataSysInfor.ProgramPwd;
                    dat.dataSysInfor.Tail = currentClass.dataSysInfor.Tail;
                    dat.dataSysInfor.Beep = currentClass.dataSysInfor.Beep;
                    dat.dataSysInfor.VoxLv = currentClass.dataSysInfor.VoxLv;
                    dat.dataSysInfor.VoxDelay = currentClass.dataSysInfor.VoxDelay;
                    dat.dataSysInfor.TxTone = currentClass.dataSysInfor.TxTone;

                    dat.dataSysInfor.PF1Short = currentClass.dataSysInfor.PF1Short;
                    dat.dataSysInfor.PF1Long = currentClass.dataSysInfor.PF1Long;
                    dat.dataSysInfor.PF2Short = currentClass.dataSysInfor.PF2Short;
                    dat.dataSysInfor.PF2Long = currentClass.dataSysInfor.PF2Long;
                    dat.dataSysInfor.PF3Short = currentClass.dataSysInfor.PF3Short;
                    dat.dataSysInfor.PF3Long = currentClass.dataSysInfor.PF3Long;
                }

                // True only when the signature was seen and parsing finished without an exception.
                return mark;
            }
            catch
            {
                // xRea is null when XmlReader.Create itself threw, for example for a missing file.
                if (xRea != null)
                {
                    xRea.Close();
                }
                // Any failure, even one late in the file, leaves dat as it was, because nothing
                // has been copied yet.
                return false;
            }
        }
    }
}
