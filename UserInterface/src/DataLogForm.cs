/*
 * Shows one day of logged readings for a chosen machine in a read-only grid, and exports them to
 * an Excel workbook or a tab-separated text file. On Load, defaultSet sets fonts and texts and
 * fills the machine list from config.co. LoadData then reads today's rows of table Machine0 from
 * the Access file Data.mdb, and the grid is sorted newest first. The Update button maps the list
 * index to a table name, reloads for the picked date and restores the previous sort. Export asks
 * for a file, stores the grid and path in fields, disables the inputs and runs ExportData on a new
 * thread, which re-enables them when it ends.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using System.IO;
using System.Threading;

namespace UserInterface
{
    public partial class DataLogForm : Form
    {
        /// <summary>
        /// Name of the Access table to read, Machine0 to Machine3. It is joined into the query text
        /// rather than bound as a parameter.
        /// </summary>
        private string machinenum;
        /// <summary>
        /// Date used by the Load handler, as "yyyy/MM/dd" text. button20_Click uses a local of the
        /// same name instead of this field.
        /// </summary>
        private string SelectDate;
        /// <summary>
        /// DataSet filled by the latest LoadData call; each load replaces it with a new one.
        /// </summary>
        private System.Data.DataSet ds = null;

        /// <summary>
        /// Handed to ExportData by button16_Click before the worker starts. The worker reads the
        /// rows from datagrid and writes to fileName.
        /// </summary>
        System.Windows.Forms.DataGridView datagrid;
        string fileName;

        public DataLogForm()
        {
            // ExportData runs on a worker thread: it reads the grid, the labels and the date
            // directly, so the cross-thread check is turned off before any control is created;
            // the grid, the unit and the date are disabled while it runs, so nothing it reads
            // changes under it. It hands what it sets (progressBar1, its message, the buttons and
            // those controls) to the window's thread through Invoke.
            CheckForIllegalCrossThreadCalls = false;
            InitializeComponent();
        }

        /// <summary>
        /// defaultSet runs first so comboBox12 is filled and its index 0 is selected; the first
        /// load then reads Machine0, which matches that index. Column 0 is text in the zero-padded
        /// form yyyy/mm/dd hh:mm:ss, so sorting it descending as text puts the latest time first.
        /// </summary>
        private void DataLogForm_Load(object sender, EventArgs e)
        {
            defaultSet();
            machinenum = "Machine0";
            SelectDate = DateTime.Today.ToString("yyyy/MM/dd");
            LoadData(machinenum, SelectDate);
            dataGridView1.Sort(dataGridView1.Columns[0], ListSortDirection.Descending);
        }

        /// <summary>
        /// Fonts and label3's size and place are always reapplied for the current language index.
        /// Texts and the seven column headers change only when changLan is true, and renaming the
        /// headers needs the grid bound to seven columns. In branch 11, label3 is aligned
        /// MiddleRight here but MiddleLeft in defaultSet. In branch 12, the header font is 12 here
        /// and 14 in defaultSet.
        /// </summary>
        public void ChangeLanguage(Boolean changLan)
        {
            Graphics screen = this.CreateGraphics();
            float dpix = screen.DpiX;
            screen.Dispose();
            // Scale factor is DpiX / 96. At 120 DPI it is 1.25, so in branch 11 label3 becomes 50
            // high at (8, 45), because Convert.ToInt16 rounds 7.5 to the even 8.
            float ifactor = Convert.ToSingle(dpix / 96);

            // Only label3 is moved and resized; the other controls keep their designer layout and
            // only get new fonts.
            if (newGeneralForm.LanguageInd == 11)
            {   //英文
                label65.Font = new Font("Arial", 9);
                label54.Font = new Font("Arial", 9);

                button20.Font = new Font("Arial", 9);

                label3.Font = new Font("Arial", 9);
                label3.Height = Convert.ToInt16(40 * ifactor);
                label3.Location = new Point(Convert.ToInt16(6 * ifactor), Convert.ToInt16(36 * ifactor));
                label3.TextAlign = ContentAlignment.MiddleRight;

                button16.Font = new Font("Arial", 9);
                button18.Font = new Font("Arial", 9);
                button19.Font = new Font("Arial", 9);

                dataGridView1.ColumnHeadersDefaultCellStyle.Font = new Font("Arial", 9);
            }
            else if (newGeneralForm.LanguageInd == 12)
            {   //中文
                label65.Font = new Font("新細明體", 12);
                label54.Font = new Font("新細明體", 12);

                button20.Font = new Font("新細明體", 12);

                label3.Font = new Font("新細明體", 12);
                label3.Height = Convert.ToInt16(23 * ifactor);
                label3.Location = new Point(Convert.ToInt16(6 * ifactor), Convert.ToInt16(44 * ifactor));
                label3.TextAlign = ContentAlignment.MiddleRight;

                button16.Font = new Font("新細明體", 12);
                button18.Font = new Font("新細明體", 12);
                button19.Font = new Font("新細明體", 12);

                dataGridView1.ColumnHeadersDefaultCellStyle.Font = new Font("新細明體", 12);
            }
            else
            {   //簡體
                label65.Font = new Font("新細明體", 9);
                label54.Font = new Font("新細明體", 9);

                button20.Font = new Font("新細明體", 9);

                label3.Font = new Font("新細明體", 9);
                label3.Height = Convert.ToInt16(23 * ifactor);
                label3.Location = new Point(Convert.ToInt16(6 * ifactor), Convert.ToInt16(44 * ifactor));
                label3.TextAlign = ContentAlignment.MiddleRight;

                button16.Font = new Font("新細明體", 9);
                button18.Font = new Font("新細明體", 9);
                button19.Font = new Font("新細明體", 9);

                dataGridView1.ColumnHeadersDefaultCellStyle.Font = new Font("新細明體", 9);
            }

            if (changLan)
            {
                label65.Text = Form1.words[95] + ":";
                label54.Text = Form1.words[96] + ":";
                // Unlike the other texts, button20 gets a fixed "Update" rather than an entry from
                // the word table.
                button20.Text = "Update";
                label3.Text = Form1.words[98] + ":";
                button16.Text = Form1.words[99];
                button18.Text = Form1.words[100];
                button19.Text = Form1.words[101];

                dataGridView1.Columns[0].HeaderText = Form1.words[148];
                dataGridView1.Columns[1].HeaderText = Form1.words[49];
                dataGridView1.Columns[2].HeaderText = Form1.words[50];
                dataGridView1.Columns[3].HeaderText = Form1.words[54];
                dataGridView1.Columns[4].HeaderText = Form1.words[51];
                dataGridView1.Columns[5].HeaderText = Form1.words[53];
                dataGridView1.Columns[6].HeaderText = Form1.words[52];
            }
        }

        /// <summary>
        /// Called once from Load. It sets the same fonts and texts ChangeLanguage(true) would, then
        /// configures the date picker and fills the machine list from config.co.
        /// </summary>
        private void defaultSet()
        {
            Graphics screen = this.CreateGraphics();
            float dpix = screen.DpiX;
            screen.Dispose();
            float ifactor = Convert.ToSingle(dpix / 96);

            if (newGeneralForm.LanguageInd == 11)
            {   //英文
                label65.Font = new Font("Arial", 9);
                label54.Font = new Font("Arial", 9);

                button20.Font = new Font("Arial", 9);

                label3.Font = new Font("Arial", 9);
                label3.Height = Convert.ToInt16(40 * ifactor);
                label3.Location = new Point(Convert.ToInt16(6 * ifactor), Convert.ToInt16(36 * ifactor));
                // This branch is the only one that aligns label3 MiddleLeft.
                label3.TextAlign = ContentAlignment.MiddleLeft;

                button16.Font = new Font("Arial", 9);
                button18.Font = new Font("Arial", 9);
                button19.Font = new Font("Arial", 9);

                dataGridView1.ColumnHeadersDefaultCellStyle.Font = new Font("Arial", 9);
            }
            else if (newGeneralForm.LanguageInd == 12)
            {   //中文
                label65.Font = new Font("新細明體", 12);
                label54.Font = new Font("新細明體", 12);

                button20.Font = new Font("新細明體", 12);

                label3.Font = new Font("新細明體", 12);
                label3.Height = Convert.ToInt16(23 * ifactor);
                label3.Location = new Point(Convert.ToInt16(6 * ifactor), Convert.ToInt16(44 * ifactor));
                label3.TextAlign = ContentAlignment.MiddleRight;

                button16.Font = new Font("新細明體", 12);
                button18.Font = new Font("新細明體", 12);
                button19.Font = new Font("新細明體", 12);

                // Header font is 14 here, while the other controls in this branch use 12.
                dataGridView1.ColumnHeadersDefaultCellStyle.Font = new Font("新細明體", 14);
            }
            else
            {   //簡體
                label65.Font = new Font("新細明體", 9);
                label54.Font = new Font("新細明體", 9);

                button20.Font = new Font("新細明體", 9);

                label3.Font = new Font("新細明體", 9);
                label3.Height = Convert.ToInt16(23 * ifactor);
                label3.Location = new Point(Convert.ToInt16(6 * ifactor), Convert.ToInt16(44 * ifactor));
                label3.TextAlign = ContentAlignment.MiddleRight;

                button16.Font = new Font("新細明體", 9);
                button18.Font = new Font("新細明體", 9);
                button19.Font = new Font("新細明體", 9);

                dataGridView1.ColumnHeadersDefaultCellStyle.Font = new Font("新細明體", 9);
            }

            label65.Text = Form1.words[95] + ":";
            label54.Text = Form1.words[96] + ":";
            button20.Text = "Update";
            label3.Text = Form1.words[98] + ":";
            button16.Text = Form1.words[99];
            button18.Text = Form1.words[100];
            button19.Text = Form1.words[101];

            // config.co is read from the program folder. If the file is missing, ReadAllLines
            // throws out of the Load handler.
            String fileDevice = "\\config.co";
            // Picker shows yyyy/MM/dd, the same pattern button20_Click uses to format the query
            // date.
            dateTimePicker1.Format = DateTimePickerFormat.Custom;
            dateTimePicker1.CustomFormat = "yyyy/MM/dd";
            dateTimePicker1.Value = DateTime.Now;
            string[] lines = System.IO.File.ReadAllLines(Application.StartupPath + fileDevice);
            string[] temp;
            if (lines[1] == "1")
            {
                temp = lines[2].Split(',');
                comboBox12.Items.Add(temp[0]);
            }

            if (lines[1] == "2")
            {
                temp = lines[2].Split(',');
                comboBox12.Items.Add(temp[0]);
                temp = lines[3].Split(',');
                comboBox12.Items.Add(temp[0]);
            }

            if (lines[1] == "3")
            {
                temp = lines[2].Split(',');
                comboBox12.Items.Add(temp[0]);
                temp = lines[3].Split(',');
                comboBox12.Items.Add(temp[0]);
                temp = lines[4].Split(',');
                comboBox12.Items.Add(temp[0]);
            }

            if (lines[1] == "4")
            {
                temp = lines[2].Split(',');
                comboBox12.Items.Add(temp[0]);
                temp = lines[3].Split(',');
                comboBox12.Items.Add(temp[0]);
                temp = lines[4].Split(',');
                comboBox12.Items.Add(temp[0]);
                temp = lines[5].Split(',');
                comboBox12.Items.Add(temp[0]);
            }
            // With any other count the list stays empty and setting index 0 throws, so config.co
            // must name at least one machine.
            comboBox12.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds ds for one table and one day and binds it to the grid. The query returns seven
        /// columns, the formatted time and six readings ordered by date, and the widths and header
        /// texts below rely on that count. Success shows words[114]; any exception, such as a
        /// missing file or unknown table, shows words[120] with caption words[119].
        /// </summary>
        private void LoadData(string machinenum, string SelectDate)
        {
            OleDbConnection myCnn = null;
            OleDbDataAdapter myOada = null;

            try
            {
                string strCnn = "Provider=Microsoft.Jet.OLEDB.4.0 ;" + "Data Source=" + Application.StartupPath + "\\Data.mdb" + ";Jet OLEDB:Database Password=";

                myCnn = new OleDbConnection(strCnn);
                myCnn.Open();

                // The where clause compares text, so SelectDate must use the same zero-padded
                // year/month/day pattern. In Access's Format, mm right after hh is read as
                // minutes, which gives the Time column its hh:mm:ss part.
                string strSql = "select Format(date, 'yyyy/mm/dd hh:mm:ss') as [Time] , " +
                    "[InputVoltage] as [Input Voltage] , " +
                    "[OutputVoltage] as [Output Voltage], " +
                    "[Load] , " +
                    "[Frequency] , " +
                    "[BatteryCapacious] as [Battery Capacious], [Temperature] from " + machinenum + " where Format(date, 'yyyy/mm/dd') = ? Order by  [date]";
                myOada = new OleDbDataAdapter(strSql, myCnn);
                // OleDb binds parameters by position, not by name, so this single value fills the
                // one "?" in the where clause.
                myOada.SelectCommand.Parameters.AddWithValue("?", SelectDate);
                ds = new System.Data.DataSet();
                // Fill names the table after machinenum, and the next line looks it up by that
                // same name.
                myOada.Fill(ds, machinenum);
                this.dataGridView1.DataSource = ds.Tables[machinenum];
                // If the grid has no rows this throws, and control passes to the catch below.
                this.dataGridView1.Rows[0].Selected = true;

                this.dataGridView1.Columns[0].Width = 125;
                this.dataGridView1.Columns[1].Width = 80;
                this.dataGridView1.Columns[2].Width = 80;
                this.dataGridView1.Columns[3].Width = 70;
                this.dataGridView1.Columns[4].Width = 80;
                this.dataGridView1.Columns[5].Width = 80;
                this.dataGridView1.Columns[6].Width = 80;

                dataGridView1.Columns[0].HeaderText = Form1.words[148];
                dataGridView1.Columns[1].HeaderText = Form1.words[49];
                dataGridView1.Columns[2].HeaderText = Form1.words[50];
                dataGridView1.Columns[3].HeaderText = Form1.words[54];
                dataGridView1.Columns[4].HeaderText = Form1.words[51];
                dataGridView1.Columns[5].HeaderText = Form1.words[53];
                dataGridView1.Columns[6].HeaderText = Form1.words[52];

                MessageBox.Show(Form1.words[114] + "!");
            }
            catch
            {
                MessageBox.Show(Form1.words[120] + "!", Form1.words[119]);
            }
            finally
            {
                // Runs on success and failure alike. button20 is re-enabled here as well as in
                // button20_Click.
                if (myCnn != null) myCnn.Close();
                if (myOada != null) myOada.Dispose();
                if (ds != null) ds.Dispose();
                button20.Enabled = true;
            }
        }

        /// <summary>
        /// Disables all four buttons while reloading. Index 0 to 3 maps to Machine0 to Machine3;
        /// any other index keeps the previous table.
        /// </summary>
        private void button20_Click(object sender, EventArgs e)
        {
            button20.Enabled = false;
            button16.Enabled = false;
            button18.Enabled = false;
            button19.Enabled = false;

            if (comboBox12.SelectedIndex == 0)
            {
                machinenum = "Machine0";
            }
            if (comboBox12.SelectedIndex == 1)
            {
                machinenum = "Machine1";
            }
            if (comboBox12.SelectedIndex == 2)
            {
                machinenum = "Machine2";
            }
            if (comboBox12.SelectedIndex == 3)
            {
                machinenum = "Machine3";
            }
            string SelectDate = dateTimePicker1.Value.ToString("yyyy/MM/dd");
            // Sort column and order are read before LoadData replaces the data source, so the same
            // sort can be applied to the new rows.
            int selcolumnindex = dataGridView1.SortedColumn.Index;
            SortOrder sortorder = dataGridView1.SortOrder;
            ListSortDirection selsortorder = ListSortDirection.Descending;
            LoadData(machinenum, SelectDate);
            // Blocks the window's thread for 400 ms before the buttons return.
            System.Threading.Thread.Sleep(400);
            button20.Enabled = true;
            button16.Enabled = true;
            button18.Enabled = true;
            button19.Enabled = true;
            // With no active sort the grid keeps the query order, ascending by date. Otherwise the
            // saved column and direction are applied again; for example, Time descending keeps the
            // latest reading on top.
            if (sortorder == SortOrder.None) return;
            if (sortorder == SortOrder.Ascending) selsortorder = ListSortDirection.Ascending;
            if (sortorder == SortOrder.Descending) selsortorder = ListSortDirection.Descending;
            dataGridView1.Sort(dataGridView1.Columns[selcolumnindex], selsortorder);
        }

        /// <summary>
        /// Excel counts as installed when HKEY_CLASSES_ROOT has an excel.application key; then both
        /// .xls and .txt are offered, otherwise only .txt. Either path needs more than one grid
        /// row, matching ExportData, which writes rows up to Count - 1.
        /// </summary>
        private void button16_Click(object sender, EventArgs e)
        {
            button20.Enabled = false;
            button16.Enabled = false;
            button18.Enabled = false;
            button19.Enabled = false;
            #region Excel
            //判斷是否安裝Excel
            Boolean wb = false;
            RegistryKey key;
            key = Registry.ClassesRoot.OpenSubKey("excel.application");
            if (key == null)
            {
                //找不到excel的註冊碼  
                wb = false;
            }
            else
            {
                //找到excel的註冊碼  
                wb = true;
                key.Close();
            }

            if (wb == true)
            {
                if (dataGridView1.RowCount > 1)
                {
                    // Suggested file name is the picked date as yyyyMMdd followed by DataLog,
                    // placed in the program folder.
                    string baseName = dateTimePicker1.Value.ToString("yyyyMMdd") + "DataLog";
                    saveFileDialog1.Filter = "Excel files (*.xls)|*.xls| Text files (*.txt)|*.txt";
                    saveFileDialog1.FilterIndex = 1;
                    saveFileDialog1.RestoreDirectory = true;
                    saveFileDialog1.FileName = baseName + ".xls";
                    saveFileDialog1.InitialDirectory = Application.StartupPath;
                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        // Both fields are set before the thread starts because the worker reads
                        // them. The buttons stay disabled and only ExportData re-enables them.
                        datagrid = dataGridView1;
                        fileName = saveFileDialog1.FileName;
                        dataGridView1.Enabled = false;
                        comboBox12.Enabled = false;
                        dateTimePicker1.Enabled = false;
                        Thread FormThread;
                        // A new Thread is a foreground thread by default, so the process stays
                        // alive until the export ends.
                        FormThread = new Thread(new ThreadStart(ExportData));
                        FormThread.Start();
                    }
                    else
                    {
                        button20.Enabled = true;
                        button16.Enabled = true;
                        button18.Enabled = true;
                        button19.Enabled = true;
                    }
                }
                else
                {
                    // With too few rows an error is shown and the buttons come back without
                    // opening the dialog.
                    MessageBox.Show(Form1.words[118] + "!", Form1.words[119]);
                    button20.Enabled = true;
                    button16.Enabled = true;
                    button18.Enabled = true;
                    button19.Enabled = true;
                }
            }//有裝EXCEL的直接用EXCEL存檔
            else
            {
                if (dataGridView1.RowCount > 1)
                {
                    // Same flow as the Excel path, but only text files are offered.
                    string baseName = dateTimePicker1.Value.ToString("yyyyMMdd") + "DataLog";
                    saveFileDialog1.Filter = "Text files (*.txt)|*.txt";
                    saveFileDialog1.FilterIndex = 1;
                    saveFileDialog1.RestoreDirectory = true;
                    saveFileDialog1.FileName = baseName + ".txt";
                    saveFileDialog1.InitialDirectory = Application.StartupPath;
                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        datagrid = dataGridView1;
                        fileName = saveFileDialog1.FileName;
                        dataGridView1.Enabled = false;
                        comboBox12.Enabled = false;
                        dateTimePicker1.Enabled = false;
                        Thread FormThread;
                        FormThread = new Thread(new ThreadStart(ExportData));
                        FormThread.Start();
                    }
                    else
                    {
                        button20.Enabled = true;
                        button16.Enabled = true;
                        button18.Enabled = true;
                        button19.Enabled = true;
                    }
                }
                else
                {
                    // Same too-few-rows handling as the Excel path.
                    MessageBox.Show(Form1.words[118] + "!", Form1.words[119]);
                    button20.Enabled = true;
                    button16.Enabled = true;
                    button18.Enabled = true;
                    button19.Enabled = true;
                }
            }
            #endregion
        }

        /// <summary>
        /// Writes the two title lines, the column headers and every grid row but the last to
        /// fileName, moving progressBar1 towards 100 as rows are written.
        /// </summary>
        private void ExportData()
        {            
            // The format is taken from the text after the last dot. An extension other than xls or
            // txt writes nothing, and the buttons, the grid, the unit and the date stay disabled.
            string FileExtension = fileName.Substring(fileName.LastIndexOf(".") + 1);//取得使用的副檔名
            if (FileExtension.Equals("xls", StringComparison.CurrentCultureIgnoreCase))
            {
                // Starts a hidden Excel instance through COM interop. The workbook is built in
                // memory and written at the end with SaveCopyAs.
                Excel.Application xlApp = new Excel.ApplicationClass();//產生Excel物件
                Excel.Range range, range1, range2, range3;
                double temp;
                if (xlApp == null)
                {
                    MessageBox.Show(Form1.words[115]);
                }
                else
                {
                    string failure = null;
                    try
                    {
                        xlApp.DisplayAlerts = false;//關閉Excel內部訊息
                        xlApp.Workbooks.Add(true);//新增活頁                        
                        xlApp.Visible = false;//不開啟Excel
                        // Layout: row 1 holds the machine label and name merged over A1:D1, row 2
                        // the date merged over A2:D2, and row 3 the headers shaded over A3:G3.
                        // Data starts at row 4. Column A gets a date-time number format for the
                        // Time values.
                        range = xlApp.get_Range("A1", "D1");
                        range.MergeCells = true;
                        range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                        range.Font.FontStyle = "粗斜體";
                        range1 = xlApp.get_Range("A2", "D2");
                        range1.MergeCells = true;
                        range1.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                        range1.Font.FontStyle = "粗斜體";
                        range2 = xlApp.get_Range("A3", "G3");
                        range2.Interior.ColorIndex = 36;//網底顏色
                        range3 = xlApp.get_Range("A1", "A1").EntireColumn;
                        range3.NumberFormatLocal = "yyyy/m/d h:mm:ss";

                        xlApp.Cells[1, 1] = label65.Text + comboBox12.Text;
                        range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                        xlApp.Cells[2, 1] = label54.Text + dateTimePicker1.Value.ToString("yyyy/MM/dd");
                        range1.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;

                        // Excel cells are 1-based, so grid column i goes to Excel column i + 1.
                        for (int i = 0; i < datagrid.Columns.Count; i++)
                        {
                            xlApp.Cells[3, i + 1] = datagrid.Columns[i].HeaderText;
                        }
                        // Progress step is Rows.Count / 100 in integer division. With 250 rows the
                        // step is 2, rows 0, 2, 4 and so on set the bar to i / 2, and it reaches
                        // 100 at row 200. Under 100 rows the step is 0 and each row sets the bar
                        // straight to 100, which avoids a division by zero.
                        int ilinenumber = datagrid.Rows.Count / 100;
                        for (int i = 0; i < datagrid.Rows.Count - 1; i++)
                        {
                            for (int j = 0; j < datagrid.Columns.Count; j++)
                            {
                                // Column 0, the Time text, is copied as is; the reading columns
                                // are converted to double.
                                if (j == 0)
                                {
                                    xlApp.Cells[i + 4, j + 1] = datagrid[j, i].Value;
                                }
                                else
                                {
                                    // "####.#" rounds to one decimal and drops leading and
                                    // trailing zeros: 220.46 becomes "220.5" and 0.5 becomes ".5".
                                    // For 0 it gives an empty string, which is why zero is written
                                    // explicitly.
                                    temp = Convert.ToDouble(datagrid[j, i].Value);
                                    if (temp == 0)
                                    {
                                        xlApp.Cells[i + 4, j + 1] = "0";
                                    }
                                    else
                                    {
                                        xlApp.Cells[i + 4, j + 1] = temp.ToString("####.#");
                                    }
                                }
                            }
                            if (ilinenumber == 0)
                            {
                                Invoke((MethodInvoker)delegate { progressBar1.Value = 100; });
                            }
                            else
                            {
                                if (i % ilinenumber == 0)
                                {
                                    int iResult = i / ilinenumber;
                                    if (iResult < 100)
                                    {
                                        // Invoke waits for the window's thread, so the captured i
                                        // still holds this row's value when the bar is set.
                                        Invoke((MethodInvoker)delegate { progressBar1.Value = i / ilinenumber; });
                                    }
                                    else
                                    {
                                        Invoke((MethodInvoker)delegate { progressBar1.Value = 100; });
                                    }
                                }
                            }
                        }
                        xlApp.Cells.EntireColumn.AutoFit();//自動列寬
                        // Only this copy is written; the in-memory workbook itself stays unsaved
                        // and is discarded by Quit, with alerts turned off above.
                        xlApp.Workbooks[1].SaveCopyAs(fileName);//另存新檔
                    }
                    catch (Exception ex)
                    {
                        failure = ex.Message;
                    }
                    finally
                    {
                        // The message, Quit and re-enable run on every path. The finished message
                        // is shown only when the file was saved; otherwise the error is shown.
                        Invoke((MethodInvoker)delegate { if (failure == null) MessageBox.Show(Form1.words[116] + "! \n" + Form1.words[117] + ":" + fileName); else MessageBox.Show(failure, Form1.words[119]); });
                        // Quit runs only after the message box is closed, because the Invoke above
                        // blocks until it returns.
                        xlApp.Quit();//離開Excel
                        Invoke((MethodInvoker)delegate
                        {
                            button20.Enabled = true;
                            button16.Enabled = true;
                            button18.Enabled = true;
                            button19.Enabled = true;
                            dataGridView1.Enabled = true;
                            comboBox12.Enabled = true;
                            dateTimePicker1.Enabled = true;
                        });
                    }
                    GC.Collect();//不明原因記憶體洩漏,做最後清理動作
                }
            }
            else if (FileExtension.Equals("txt", StringComparison.CurrentCultureIgnoreCase))
            {
                // Output is tab-based: two title lines, two blank lines, a header line, then one
                // line per grid row.
                StreamWriter myWriter = null;
                string failure = null;
                try
                {
                    myWriter = new StreamWriter(fileName);
                    myWriter.WriteLine(label65.Text + comboBox12.Text);
                    myWriter.WriteLine(label54.Text + dateTimePicker1.Value.ToString("yyyy/MM/dd"));
                    myWriter.WriteLine();
                    myWriter.WriteLine();
                    // Header padding: column 0 is followed by four tabs, the second-to-last column
                    // by one tab, and every other column, including the last, by two tabs.
                    for (int i = 0; i < datagrid.Columns.Count; i++)
                    {
                        myWriter.Write(datagrid.Columns[i].HeaderText);
                        if (i == 0)
                        { myWriter.Write("\t" + "\t" + "\t" + "\t"); }
                        else if (i == datagrid.Columns.Count - 2)
                        { myWriter.Write("\t"); }
                        else
                        { myWriter.Write("\t" + "\t"); }
                    }
                    myWriter.WriteLine();
                    int ilinenumber = datagrid.Rows.Count / 100;
                    // Each row writes column 0 then two tabs, middle columns then three tabs each,
                    // and the last column ends the line with no tab.
                    for (int i = 0; i < datagrid.Rows.Count - 1; i++)
                    {
                        for (int j = 0; j < datagrid.Columns.Count; j++)
                        {
                            if (j == datagrid.Columns.Count - 1)
                            { myWriter.WriteLine(datagrid[j, i].Value); }
                            else if (j == 0)
                            {
                                myWriter.Write(datagrid[j, i].Value);
                                myWriter.Write("\t" + "\t");
                            }
                            else
                            {
                                myWriter.Write(datagrid[j, i].Value);
                                myWriter.Write("\t" + "\t" + "\t");
                            }
                        }
                        // Same progress stepping as the Excel branch, with a step of Rows.Count /
                        // 100.
                        if (ilinenumber == 0)
                        {
                            Invoke((MethodInvoker)delegate { progressBar1.Value = 100; });
                        }
                        else
                        {
                            if (i % ilinenumber == 0)
                            {
                                int iResult = i / ilinenumber;
                                if (iResult < 100)
                                {
                                    Invoke((MethodInvoker)delegate { progressBar1.Value = i / ilinenumber; });
                                }
                                else
                                {
                                    Invoke((MethodInvoker)delegate { progressBar1.Value = 100; });
                                }
                            }
                        }

                    }
                    // Flushed here, so an error in writing the last rows is caught below.
                    myWriter.Flush();
                }
                catch (Exception ex)
                {
                    failure = ex.Message;
                }
                finally
                {
                    // As in the Excel branch, the finished message is shown only when the file was
                    // written; otherwise the error is shown. The re-enable runs either way.
                    Invoke((MethodInvoker)delegate { if (failure == null) MessageBox.Show(Form1.words[116] + "! \n" + Form1.words[117] + ":" + fileName); else MessageBox.Show(failure, Form1.words[119]); });
                    // After a failed write the close tries the same write again; that error was
                    // shown already.
                    if (myWriter != null)
                    {
                        try
                        {
                            myWriter.Dispose();
                            myWriter.Close();
                        }
                        catch (IOException)
                        {
                        }
                    }
                    // Restores every control that button16_Click disabled, on success and on
                    // failure.
                    Invoke((MethodInvoker)delegate
                    {
                        button20.Enabled = true;
                        button16.Enabled = true;
                        button18.Enabled = true;
                        button19.Enabled = true;
                        dataGridView1.Enabled = true;
                        comboBox12.Enabled = true;
                        dateTimePicker1.Enabled = true;
                    });
                }
                GC.Collect();//不明原因記憶體洩漏,做最後清理動作
            }
        }

        /// <summary>
        /// Clicking any cell selects its whole row. Header clicks give RowIndex -1 and are ignored.
        /// </summary>
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (dataGridView1.Rows.Count > 0)
            {
                if (e.RowIndex > -1)
                {
                    dataGridView1.Rows[e.RowIndex].Selected = true;
                }
            }
        }

        /// <summary>
        /// Selects the first row and makes its first cell current, which scrolls it into view.
        /// Under the newest-first sort set on Load, this is the latest reading.
        /// </summary>
        private void button18_Click(object sender, EventArgs e)
        {
            dataGridView1.Rows[0].Selected = true;
            dataGridView1.CurrentCell = dataGridView1.Rows[0].Cells[0];
        }

        /// <summary>
        /// RowCount - 2 is the row before the last grid row, the same last row ExportData writes.
        /// With fewer than two rows the index is negative, the indexer throws, and the catch falls
        /// back to row 0.
        /// </summary>
        private void button19_Click(object sender, EventArgs e)
        {
            try
            {
                int trow = dataGridView1.RowCount;
                dataGridView1.Rows[trow - 2].Selected = true;
                dataGridView1.CurrentCell = dataGridView1.Rows[trow - 2].Cells[0];
            }
            catch
            {
                dataGridView1.Rows[0].Selected = true;
                dataGridView1.CurrentCell = dataGridView1.Rows[0].Cells[0];
            }
        }
    }
}
