/*
 * Shows one DataApplication's radio info in a PropertyGrid, saves and loads the whole
 * DataApplication as XML through FileTools, and reads or writes the radio over the serial port
 * picked in the menu. The constructor builds the UI once and shares the system settings with
 * FormSystemInfo. After an open or a transfer, the grid is pointed at data.dataRadioInfo again,
 * because a successful transfer replaces that object.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using CPS_NoneDisplay.Data;

namespace CPS_NoneDisplay
{
    /// <summary>
    /// 主窗口: 显示对讲机信息, 文件的打开/保存, 串口读写对讲机
    /// </summary>
    class FormMain : Form
    {
        DataApplication data = new DataApplication();
        FileTools fileTools = new FileTools();
        PropertyGrid grid = new PropertyGrid();
        ToolStripComboBox portBox = new ToolStripComboBox();

        public FormMain()
        {
            // Both names refer to the same object from here on; a DataSystemInfo later assigned to
            // data.dataSysInfor would not reach the static field.
            FormSystemInfo.systemInfoDat = data.dataSysInfor;

            Text = "CPS_NoneDisplay";
            Width = 480;
            Height = 400;

            grid.Dock = DockStyle.Fill;
            grid.SelectedObject = data.dataRadioInfo;

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Open...", null, OpenFile);
            file.DropDownItems.Add("Save...", null, SaveFile);
            ToolStripMenuItem radio = new ToolStripMenuItem("Radio");
            radio.DropDownItems.Add("Read", null, (s, e) => Transfer(WRIFREQ_DIR.DIR_READ));
            radio.DropDownItems.Add("Write", null, (s, e) => Transfer(WRIFREQ_DIR.DIR_WRITE));
            portBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // Port names are read only once, here, so a port attached after start-up is not
            // listed; with none, nothing is selected and portBox.Text stays empty.
            portBox.Items.AddRange(SerialPort.GetPortNames());
            if (portBox.Items.Count > 0)
            {
                portBox.SelectedIndex = 0;
            }
            menu.Items.Add(file);
            menu.Items.Add(radio);
            menu.Items.Add(portBox);

            // Adding the Fill grid before the menu lets WinForms dock the menu first, so the grid
            // takes only the space below it.
            Controls.Add(grid);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        // 界面语言: 中文界面返回 "Chinese", 否则 "English"
        public static string GetLang()
        {
            // For example, "zh-CN" and "zh-TW" give "Chinese", while "en-US" and the invariant
            // culture's empty name give "English".
            if (CultureInfo.CurrentUICulture.Name.StartsWith("zh"))
            {
                return "Chinese";
            }
            return "English";
        }

        void OpenFile(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "XML files (*.xml)|*.xml";
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            if (!fileTools.read(dlg.FileName, data))
            {
                MessageBox.Show("The file could not be read.");
            }
            grid.SelectedObject = data.dataRadioInfo;
            grid.Refresh();
        }

        void SaveFile(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "XML files (*.xml)|*.xml";
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            bool ok;
            // FileMode.Create creates or empties the file before save runs, whatever save then
            // returns.
            using (FileStream fs = new FileStream(dlg.FileName, FileMode.Create))
            {
                ok = fileTools.save(fs, data);
            }
            if (!ok)
            {
                MessageBox.Show("The file could not be saved.");
            }
        }

        // 读写对讲机信息
        void Transfer(WRIFREQ_DIR dir)
        {
            RESULT_STATE ret = RESULT_STATE.FAIL;
            MySerialPort sp = new MySerialPort();
            try
            {
                sp.PortName = portBox.Text;
                sp.Open();
                // Both directions start from the current radio info, and on SUCCESS either
                // direction replaces data.dataRadioInfo with bufForData.
                WriFreq1 wf = new WriFreq1(sp, data.dataRadioInfo, dir);
                ret = wf.DoIt1();
                if (ret == RESULT_STATE.SUCCESS)
                {
                    data.dataRadioInfo = wf.bufForData;
                }
            }
            catch
            {
                // Any exception, from the port or from the transfer, is reported as FAIL, and the
                // close and the display below still run.
                ret = RESULT_STATE.FAIL;
            }
            sp.Close();
            grid.SelectedObject = data.dataRadioInfo;
            MessageBox.Show(ret.ToString());
        }
    }
}
