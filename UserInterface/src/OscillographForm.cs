/*
 * Loads one machine's logged readings from the local Access database for a chosen end time and
 * look-back range, and draws them as coloured traces on a bitmap shown in pictureBox1. Load fills
 * every selector through defaultSet and then calls LoadDBToArray. LoadDBToArray is also reached
 * from the OK button after button32_Click checks the HH:mm text, from a change of comboBox10 and
 * from the refresh timer. LoadDBToArray sizes the board, queries the rows, turns them into a value
 * matrix and a time array, and hands both to paint. paint draws the grid and axis labels, converts
 * each time to seconds after the window start that PastTime recorded, scales those seconds to
 * pixels, joins neighbouring samples and then picks the legend. The range tables below are
 * parallel arrays indexed by INDEX, and StartTime and thePastTime are written by PastTime and read
 * back by dtToTotalSeconds.
 */
namespace UserInterface
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Data.OleDb;

    public partial class OscillographForm : Form
    {
        /// <summary>
        /// True until comboBox10's first selection change, which comes from defaultSet choosing
        /// index 0 during Load. comboBox10_SelectedIndexChanged swallows that one change, so Load's
        /// own LoadDBToArray call is the only load at startup.
        /// </summary>
        private bool firstTimeOpen = true;
        /// <summary>
        /// HH:mm text of the clock when the form loaded. button32_Click puts it back into textBox1
        /// only when the typed text is shorter than four characters; the other rejections leave the
        /// typed text in place.
        /// </summary>
        private string OpenFormTime;
        private string[] Xaxis;
        /// <summary>
        /// Seconds after the window start, one per fetched grid row except the last;
        /// dtToTotalSeconds fills it and paint scales it to x pixels.
        /// </summary>
        private double[] TotalSeconds;
        private int[] TotalSecondsBlank;
        /// <summary>
        /// Window start as days-of-month plus time of day, set by PastTime. dtToTotalSeconds
        /// subtracts its TotalSeconds from each row's span built the same way. Example: 2015/05/11
        /// 12:30:00 gives 11 days 12:30:00, which is 995,400 seconds.
        /// </summary>
        private TimeSpan StartTime;
        /// <summary>
        /// The comboBox1 selection, 0 to 9, captured by LoadDBToArray. It indexes every parallel
        /// range table below, and INDEX / 4 picks the board width.
        /// </summary>
        private int INDEX = 0;
        private string TimeFormat = "yyyy/mm/dd HH:mm:ss";
        /// <summary>
        /// Captions added to comboBox1 in this order, so entry k covers TimeRangeIndex[k] seconds.
        /// </summary>
        private string[] RangeIndex = { "1 minute", "10 min", "20 min", "30 min", "1hr", "2hr", "4hr", "6hr", "12hr", "24hr" };
        /// <summary>
        /// Look-back window length in seconds per range, which PastTime subtracts from the end
        /// time; 7200 for the 2hr entry that Load selects.
        /// </summary>
        private int[] TimeRangeIndex = { 60, 600, 1200, 1800, 3600, 7200, 14400, 21600, 43200, 86400 };    
        /// <summary>
        /// Seconds per vertical grid column. TimeRangeIndex / Block gives the column count: 7200 /
        /// 300 = 24 columns for 2hr and 60 / 10 = 6 for 1 minute. Every pair divides evenly, and
        /// each board width divides evenly by its column count, e.g. 1200 / 24 = 50 pixels.
        /// </summary>
        private int[] Block = {10,30,60,60,120,300,600,900,1800,3600};

        /// <summary>
        /// Unit caption printed under the time axis. Column i is labelled i * Mul[INDEX] in this
        /// unit: 1hr uses 120-second columns labelled 0, 2, 4 ... 58 (Min), and 20 min uses
        /// 60-second columns labelled 0, 60 ... 1140 (Sec).
        /// </summary>
        private string[] TimeScale = { "(Sec)", "(Sec)", "(Sec)", "(Min)", "(Min)", "(Min)", "(Min)", "(Min)", "(Min)", "(Hour)" };
        /// <summary>
        /// Label step per column in the TimeScale unit; it equals Block written in that unit, for
        /// example 900 seconds is 15 minutes.
        /// </summary>
        private int[] Mul = { 10, 30, 60, 1, 2, 5, 10, 15, 30, 1 };
        /// <summary>
        /// Board width in pixels, chosen by INDEX / 4: ranges 0-3 use 600, 4-7 use 1200 and 8-9 use
        /// 1800.
        /// </summary>
        private int[] boardLength = { 600, 1200, 1800 };
        /// <summary>
        /// Window start as a full DateTime, set by PastTime. dtToTotalSeconds compares each row's
        /// month and year against it to detect a window that crosses a month end.
        /// </summary>
        private DateTime thePastTime = DateTime.Now;
        public OscillographForm()
        {
            this.InitializeComponent();
           
        }

        private void OscillographForm_Load(object sender, EventArgs e)
        {
            // Initial board size; LoadDBToArray resets pictureBox1's width for the chosen range
            // before anything is drawn.
            this.pictureBox1.Width = 1800;
            this.pictureBox1.Height = 350;
            this.Width = 1905;
            // The picker starts on today, so the first load covers the window that ends at the
            // current minute.
            this.dateTimePicker3.Value = DateTime.Now;
            // defaultSet must run first: it adds the comboBox1 captions that the next line
            // selects, and selecting index 5 on an empty list would throw.
            defaultSet();
            // Index 5 is the 2hr range. comboBox1 has no change handler, so a new range takes
            // effect only on the next load.
            this.comboBox1.SelectedIndex = 5;
            // Current time zero-padded, e.g. 9:05 becomes "09:05"; it is the end of the first
            // window.
            this.textBox1.Text = DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00");
            this.OpenFormTime = this.textBox1.Text;
            // First load. The comboBox10 change raised inside defaultSet has already been absorbed
            // by firstTimeOpen.
            LoadDBToArray();
        }
        /// <summary>
        /// Applies fonts for LanguageInd: 11 gives Arial 9pt, 12 gives the Chinese face at 14pt,
        /// and any other value gives the Chinese face at 9pt. When changLan is true, it also
        /// reloads texts from Form1.words, comboBox22's five series names included; the chosen
        /// series stays chosen.
        /// </summary>
        public void ChangeLanguage(bool changLan)
        {
            if (newGeneralForm.LanguageInd == 11)
            {
                this.label92.Font = new System.Drawing.Font("Arial", 9F);
                this.label91.Font = new System.Drawing.Font("Arial", 9F);
                this.button32.Font = new System.Drawing.Font("Arial", 9F);
                this.label93.Font = new System.Drawing.Font("Arial", 9F);
                this.label55.Font = new System.Drawing.Font("Arial", 9F);
                this.comboBox22.Font = new System.Drawing.Font("Arial", 9F);


                this.label1.Font = new System.Drawing.Font("Arial", 9F);
                this.label2.Font = new System.Drawing.Font("Arial", 9F);
                this.label3.Font = new System.Drawing.Font("Arial", 9F);
                this.label4.Font = new System.Drawing.Font("Arial", 9F);
            }
            else if (newGeneralForm.LanguageInd == 12)
            {
                this.label92.Font = new System.Drawing.Font("新細明體", 14F);
                this.label91.Font = new System.Drawing.Font("新細明體", 14F);
                this.button32.Font = new System.Drawing.Font("新細明體", 14F);
                this.label93.Font = new System.Drawing.Font("新細明體", 14F);
                this.label55.Font = new System.Drawing.Font("新細明體", 14F);
                this.comboBox22.Font = new System.Drawing.Font("新細明體", 14F);


                this.label1.Font = new System.Drawing.Font("新細明體", 14F);
                this.label2.Font = new System.Drawing.Font("新細明體", 14F);
                this.label3.Font = new System.Drawing.Font("新細明體", 14F);
                this.label4.Font = new System.Drawing.Font("新細明體", 14F);
            }
            else
            {
                this.label92.Font = new System.Drawing.Font("新細明體", 9F);
                this.label91.Font = new System.Drawing.Font("新細明體", 9F);
                this.button32.Font = new System.Drawing.Font("新細明體", 9F);
                this.label93.Font = new System.Drawing.Font("新細明體", 9F);
                this.label55.Font = new System.Drawing.Font("新細明體", 9F);
                this.comboBox22.Font = new System.Drawing.Font("新細明體", 9F);



                this.label1.Font = new System.Drawing.Font("新細明體", 9F);
                this.label2.Font = new System.Drawing.Font("新細明體", 9F);
                this.label3.Font = new System.Drawing.Font("新細明體", 9F);
                this.label4.Font = new System.Drawing.Font("新細明體", 9F);

            }
            if (changLan)
            {

                label92.Text = Form1.words[95] + ":";
                label91.Text = Form1.words[96] + ":";
                button32.Text = Form1.words[121];
                label93.Text = Form1.words[122] + ":";
                label55.Text = Form1.words[123] + ":";
                // Items.Clear resets the selection to -1, so the index is saved first and restored
                // after the five entries are re-added in the same order that paint's DataNameIndex
                // expects.
                int Series = comboBox22.SelectedIndex;
                comboBox22.Items.Clear();
                comboBox22.Items.Add(Form1.words[66]);
                comboBox22.Items.Add(Form1.words[49]);
                comboBox22.Items.Add(Form1.words[50]);
                comboBox22.Items.Add(Form1.words[51]);
                comboBox22.Items.Add(Form1.words[53]);
                comboBox22.SelectedIndex = Series;


                label1.Text = Form1.words[49];
                label2.Text = Form1.words[50];
                label3.Text = Form1.words[51];
                label4.Text = Form1.words[53];

                label5.Text = Form1.words[118] + "!";
            }

        }
        /// <summary>
        /// Runs once from Load, setting fonts, texts and every selector list, then giving each
        /// selector a first choice. It only adds items, so a second call would list every entry
        /// twice.
        /// </summary>
        private void defaultSet()
        {
            // Same three font cases as ChangeLanguage; a change to one set should be mirrored in
            // the other.
            if (newGeneralForm.LanguageInd == 11)
            {
                this.label92.Font = new System.Drawing.Font("Arial", 9F);
                this.label91.Font = new System.Drawing.Font("Arial", 9F);
                this.button32.Font = new System.Drawing.Font("Arial", 9F);
                this.label93.Font = new System.Drawing.Font("Arial", 9F);
                this.label55.Font = new System.Drawing.Font("Arial", 9F);
                this.comboBox22.Font = new System.Drawing.Font("Arial", 9F);


                this.label1.Font = new System.Drawing.Font("Arial", 9F);
                this.label2.Font = new System.Drawing.Font("Arial", 9F);
                this.label3.Font = new System.Drawing.Font("Arial", 9F);
                this.label4.Font = new System.Drawing.Font("Arial", 9F);
            }
            else if (newGeneralForm.LanguageInd == 12)
            {
                this.label92.Font = new System.Drawing.Font("新細明體", 14F);
                this.label91.Font = new System.Drawing.Font("新細明體", 14F);
                this.button32.Font = new System.Drawing.Font("新細明體", 14F);
                this.label93.Font = new System.Drawing.Font("新細明體", 14F);
                this.label55.Font = new System.Drawing.Font("新細明體", 14F);
                this.comboBox22.Font = new System.Drawing.Font("新細明體", 14F);


                this.label1.Font = new System.Drawing.Font("新細明體", 14F);
                this.label2.Font = new System.Drawing.Font("新細明體", 14F);
                this.label3.Font = new System.Drawing.Font("新細明體", 14F);
                this.label4.Font = new System.Drawing.Font("新細明體", 14F);
            }
            else
            {
                this.label92.Font = new System.Drawing.Font("新細明體", 9F);
                this.label91.Font = new System.Drawing.Font("新細明體", 9F);
                this.button32.Font = new System.Drawing.Font("新細明體", 9F);
                this.label93.Font = new System.Drawing.Font("新細明體", 9F);
                this.label55.Font = new System.Drawing.Font("新細明體", 9F);
                this.comboBox22.Font = new System.Drawing.Font("新細明體", 9F);



                this.label1.Font = new System.Drawing.Font("新細明體", 9F);
                this.label2.Font = new System.Drawing.Font("新細明體", 9F);
                this.label3.Font = new System.Drawing.Font("新細明體", 9F);
                this.label4.Font = new System.Drawing.Font("新細明體", 9F);

            }
            label92.Text = Form1.words[95]+":";
            label91.Text = Form1.words[96] + ":";
            button32.Text = Form1.words[121];
            label93.Text = Form1.words[122] + ":";
            label55.Text = Form1.words[123] + ":";
            // Entry 0 stands for all series, and entries 1-4 use the same words as label1-label4.
            // The selection index therefore maps to the traces: 0 draws all four, 1-4 one each.
            comboBox22.Items.Add(Form1.words[66]);
            comboBox22.Items.Add(Form1.words[49]);
            comboBox22.Items.Add(Form1.words[50]);
            comboBox22.Items.Add(Form1.words[51]);
            comboBox22.Items.Add(Form1.words[53]);
         

            // Captions go in RangeIndex order so comboBox1.SelectedIndex lines up with the
            // parallel range tables.
            foreach (string s in RangeIndex)
            {
                this.comboBox1.Items.Add(s);

            }
            // The picker shows the date only. LoadDBToArray takes year, month and day from it and
            // the hour and minute from textBox1.
            this.dateTimePicker3.Format = DateTimePickerFormat.Custom;
            this.dateTimePicker3.CustomFormat = "yyyy/MM/dd";


            // MachineCount is compared as text, "1" to "4". Any other value leaves comboBox21
            // empty, and the SelectedIndex = 0 below then throws ArgumentOutOfRangeException.
            // Entry k becomes table Machine0 to Machine3 in LoadDBToArray.
            if (Form1.MachineCount == "1")
            {
                this.comboBox21.Items.Add(Form1.MachineName[0]);
                
            }
            else if (Form1.MachineCount == "2")
            {
                this.comboBox21.Items.Add(Form1.MachineName[0]);
                this.comboBox21.Items.Add(Form1.MachineName[1]);

            }
            else if (Form1.MachineCount == "3")
            {
                this.comboBox21.Items.Add(Form1.MachineName[0]);
                this.comboBox21.Items.Add(Form1.MachineName[1]);
                this.comboBox21.Items.Add(Form1.MachineName[2]);
            }
            else if (Form1.MachineCount == "4")
            {
                this.comboBox21.Items.Add(Form1.MachineName[0]);
                this.comboBox21.Items.Add(Form1.MachineName[1]);
                this.comboBox21.Items.Add(Form1.MachineName[2]);
                this.comboBox21.Items.Add(Form1.MachineName[3]);
            }

            this.comboBox21.SelectedIndex = 0;
            this.comboBox22.SelectedIndex = 0;
            // This is comboBox10's first selection change, which firstTimeOpen absorbs.
            this.comboBox10.SelectedIndex = 0;


            label1.Text = Form1.words[49];
            label2.Text = Form1.words[50];
            label3.Text = Form1.words[51];
            label4.Text = Form1.words[53];

            // label5 is the no-data notice. paint hides it when rows arrive and shows it again in
            // red when none do.
            label5.Text = Form1.words[118] + "!";

        }

        private int[] TimeReduce(double[] TimeArray)
        {
            int[] timedata = new int[TimeArray.Length];

            for (int i = 1; i < TimeArray.Length; i++)
            {
                timedata[i] = Convert.ToInt16(TimeArray[i] - TimeArray[0]);

            }


            return timedata;
        }

        /// <summary>
        /// Validates the HH:mm text before loading. The pickers and the button are disabled here,
        /// and LoadDBToArray enables them again when its query succeeds; a bad time enables them
        /// again at once.
        /// </summary>
        private void button32_Click(object sender, EventArgs e)
        {
            this.comboBox21.Enabled = false;
            this.comboBox22.Enabled = false;
            this.comboBox10.Enabled = false;
            this.button32.Enabled = false;

            string TimeText = this.textBox1.Text;

            // Text shorter than four characters can't hold a valid time, e.g. "7:5". Only this
            // case restores the load-time text.
            if (TimeText.Length < 4)
            {
                this.textBox1.Text = OpenFormTime;
                MessageBox.Show("Time " + Form1.words[124] + " 00:00~23:59");
                textBox1.Focus();
                this.comboBox21.Enabled = true;
                this.comboBox22.Enabled = true;
                this.comboBox10.Enabled = true;
                this.button32.Enabled = true;
                return;
            }
            // With no colon, Split returns one element, so reading timeS[1] throws
            // IndexOutOfRangeException and lands in the catch. Non-numeric text and numbers beyond
            // Int16 end there too. Example: "1230" passes the length check and fails here.
            string[] timeS = TimeText.Split(':');
            int hour = -1;
            int min = -1;
            try
            {
                hour = Convert.ToInt16(timeS[0]);
                min = Convert.ToInt16(timeS[1]);
            }
            catch
            {
               
                MessageBox.Show("Time " + Form1.words[124] + " 00:00~23:59");
                textBox1.Focus();
                this.comboBox21.Enabled = true;
                this.comboBox22.Enabled = true;
                this.comboBox10.Enabled = true;
                this.button32.Enabled = true;
                return;
            }
            // Numbers that parse but don't fit a clock, e.g. "24:00" or "12:75", are rejected
            // here. Parts after a second colon, as in "12:30:45", are ignored.
            if (hour > 23 || hour < 0 || min < 0 || min > 59)
            {
                MessageBox.Show("Time " + Form1.words[124] + " 00:00~23:59");
                textBox1.Focus();
                this.comboBox21.Enabled = true;
                this.comboBox22.Enabled = true;
                this.comboBox10.Enabled = true;
                this.button32.Enabled = true;
            }
            else
            {
                // LoadDBToArray parses the same text again and re-enables the controls itself when
                // it succeeds.
                LoadDBToArray();
            }
        }

        /// <summary>
        /// Queries the chosen machine for the selected window, converts the rows to arrays and
        /// paints them. textBox1 is parsed again here, inside the try, since a selection change or
        /// the refresh timer calls this without button32's check. On any failure the form closes.
        /// </summary>
        private void LoadDBToArray()
        {
            // Table name from the machine list position, e.g. index 2 gives Machine2. It is joined
            // into the SQL text, since OleDb parameters can stand only for values, not for table
            // names.
            string IDname = "Machine" + this.comboBox21.SelectedIndex.ToString();
            // 0 draws all four series and 1-4 one each; paint uses the value both for the traces
            // and for the legend choice.
            int DataNameIndex = this.comboBox22.SelectedIndex; //Data name

            string DateTimeS = this.dateTimePicker3.Value.ToString("yyyy/MM/dd");

            string timeStart, timeEnd;
            bool RangeOneDay;
            DateTime[] dt=null;
            Double[,] dbArray=null ;

            // Captured once so that PastTime and paint see the same range for the whole load.
            INDEX = this.comboBox1.SelectedIndex;


            Bitmap image;
            Graphics g;
            Pen p;
            // Grey board drawn before the query. It stays visible when paint returns early with no
            // rows at all.
            SolidBrush drawBrush = new SolidBrush(Color.Gray);
            image = new Bitmap(pictureBox1.Width, pictureBox1.Height);
            g = Graphics.FromImage(image);
            p = new Pen(Color.LightGray, 1);

            // Board width sets the form size: 600 keeps the form 1000 wide, 1200 makes it 1305,
            // and 1800 fills the screen's working width with a 1900-pixel picture box. Setting
            // this.Width raises SizeChanged, which stretches panel1.
            int boardlength = boardLength[INDEX / 4];
          
            this.Width = boardlength+105;
            this.pictureBox1.Width = boardlength+100;
            if (boardlength < 961) 
                this.Width = 1000;
            if (boardlength > 1700)
            {
                this.Width = Screen.PrimaryScreen.WorkingArea.Width;
                this.pictureBox1.Width = 1900;
            }
            // The bitmap was created at the picture box's earlier width, and the rectangle from x
            // 40 is clipped to it. paint later builds a bitmap at the new width.
            Rectangle r = new Rectangle(40, 0, boardlength+100, 360);
            g.FillRectangle(drawBrush, r);
            // paint replaces this image after the query unless no rows came back.
            pictureBox1.Image = image;
           
             

            OleDbConnection conn = null;
            OleDbDataAdapter da = null;
            DataSet ds = null;
            try
            {
                // On -1 the bounds are the fixed strings "00:00" and "23:59" and paint uses the
                // 24-hour board. Otherwise the window ends at the picker's date with textBox1's
                // HH:mm and starts TimeRangeIndex[INDEX] seconds earlier.
                if (this.comboBox10.SelectedIndex == -1)
                {
                    DateTime t = DateTime.Now.AddHours(-2);
                    DateTime t1 = DateTime.Now.AddHours(0);

                    timeStart = "00:00";
                    timeEnd = "23:59";
                    RangeOneDay = true;
                }
                else
                {
                    int[] time = new int[2];
                    string TimeText = this.textBox1.Text;
                    string[] timeS = TimeText.Split(':');
                    time[0] = Convert.ToInt16(timeS[0]);
                    time[1] = Convert.ToInt16(timeS[1]);

                    // Seconds are zero, so the window ends at the start of the typed minute.
                    // Example: 2015/05/11 with "14:30" and the 2hr range gives 2015/05/11 12:30:00
                    // to 2015/05/11 14:30:00.
                    DateTime t = new DateTime(this.dateTimePicker3.Value.Year, dateTimePicker3.Value.Month, dateTimePicker3.Value.Day, time[0], time[1], 0);
                    timeEnd = t.ToString("yyyy/MM/dd HH:mm:ss");

                    // PastTime also stores StartTime and thePastTime, which dtToTotalSeconds reads
                    // during paint, so it has to run first.
                    timeStart = PastTime(t).ToString("yyyy/MM/dd HH:mm:ss");
                    RangeOneDay = false;
                }



                // Data.mdb is read from the application's start-up folder through the Jet 4.0 OLE
                // DB provider.
                string connstr = "Provider=Microsoft.Jet.OLEDB.4.0 ;" + "Data Source=" + Application.StartupPath + "\\Data.mdb" + ";Jet OLEDB:Database Password=";
                conn = new OleDbConnection(connstr);
                conn.Open();

                // The stored date and both bounds are compared as zero-padded yyyy/MM/dd HH:mm:ss
                // text, whose string order follows time order, and BETWEEN keeps both ends. Column
                // order matters: Time first, then the four values that paint draws in blue, red,
                // green and purple.
                string sql = "select Format(date, 'yyyy/MM/dd HH:mm:ss') as [Time] , [InputVoltage] as [Input Voltage] , [OutputVoltage] as [Output Voltage], [Frequency] , [BatteryCapacious] as [Battery Capacious] from " + IDname + " where Format(date, 'yyyy/MM/dd HH:mm:ss') between ? and ? Order by  [date]";

                da = new OleDbDataAdapter(sql, conn);
                // OleDb binds the ? markers by position, not by name, so timeStart must be added
                // before timeEnd.
                da.SelectCommand.Parameters.AddWithValue("@timeStart", timeStart);
                da.SelectCommand.Parameters.AddWithValue("@timeEnd", timeEnd);
                ds = new DataSet();
                da.Fill(ds, IDname);

                // The hidden grid is bound only to read the result back as cells. Its RowCount
                // includes the trailing new-row line, so rowsCount is one more than the number of
                // fetched rows.
                dataGridView1.DataSource = ds.Tables[IDname];
                int rowsCount = dataGridView1.RowCount;
                int colCount = dataGridView1.ColumnCount;
                dt = new DateTime[rowsCount];

                short[] tempc = new short[rowsCount];
                short[] fan = new short[rowsCount];
                short[] heater = new short[rowsCount];
                short[] haveTemp = new short[rowsCount];

                // One column per value with Time dropped: dbArray[i, 0..3] hold input voltage,
                // output voltage, frequency and battery capacity.
                dbArray = new double[rowsCount, colCount - 1];

                for (int i = 0; i < rowsCount; i++)
                {

                    // Columns start at 1 to skip the Time text. On the new-row line the cells are
                    // null, which Convert turns into 0 and DateTime.MinValue, and dtToTotalSeconds
                    // stops before that last entry.
                    for (int j = 1; j < colCount; j++)
                    {
                        dbArray[i, j - 1] = Convert.ToDouble(dataGridView1[j, i].Value);

                    }

                    // The Time cell holds the text from the query, parsed back into a DateTime
                    // with the current culture.
                    dt[i] = Convert.ToDateTime(dataGridView1[0, i].Value);

                }


                this.comboBox21.Enabled = true;
                this.comboBox22.Enabled = true;
                this.comboBox10.Enabled = true;
                this.button32.Enabled = true;
                // The completion message appears before the chart is painted.
                MessageBox.Show(Form1.words[114] + "!");
            }
            catch
            {
                // Any failure in parsing the time, opening, querying or converting closes the
                // form before the message is shown. The return skips painting.
                this.Close();
                MessageBox.Show(Form1.words[120] + "!");
                return;
            }
            finally
            {
                // The rows stay in the DataSet bound to the hidden grid.
                if (conn != null) conn.Close();
                if (da != null) da.Dispose();
            }


            // Reached only after a successful query, because the catch returns first.
            paint(RangeOneDay, dbArray, dt, DataNameIndex);
        }

        /// <summary>
        /// Moves the end time back by TimeRangeIndex[INDEX] seconds. An INDEX outside 0-9 falls to
        /// default and leaves the start equal to the end.
        /// </summary>
        private DateTime PastTime(DateTime Time0)
        {
            DateTime Time1 = Time0;
            switch (INDEX)
            {
                case 0:
                    Time1 = Time0.AddSeconds(-TimeRangeIndex[0]);
                    break;
                case 1:
                    Time1 = Time0.AddSeconds(-TimeRangeIndex[1]);
                    break;

                case 2:
                    Time1 = Time0.AddSeconds(-TimeRangeIndex[2]);
                    break;

                case 3:
                    Time1 = Time0.AddSeconds(-TimeRangeIndex[3]);
                    break;

                case 4:
                    Time1 = Time0.AddSeconds(-TimeRangeIndex[4]);
                    break;

                case 5:
                    Time1 = Time0.AddSeconds(-TimeRangeIndex[5]);
                    break;

                case 6:
                    Time1 = Time0.AddSeconds(-TimeRangeIndex[6]);
                    break;

                case 7:
                    Time1 = Time0.AddSeconds(-TimeRangeIndex[7]);
                    break;

                case 8:
                    Time1 = Time0.AddSeconds(-TimeRangeIndex[8]);
                    break;

                case 9:
                    Time1 = Time0.AddSeconds(-TimeRangeIndex[9]);
                    break;
                default:
                    break;
            }


            // Holds only day of month and time of day. dtToTotalSeconds builds each row's span the
            // same way, so the two subtract directly, and it handles month crossings on its side.
            StartTime = new TimeSpan(Time1.Day,Time1.Hour, Time1.Minute, Time1.Second);
            thePastTime = Time1;
            return Time1;
        }

        /// <summary>
        /// Redraws the whole board into a fresh bitmap and assigns it to pictureBox1 only at the
        /// end, so LoadDBToArray's grey board stays when there are no rows.
        /// </summary>
        private void paint(bool RangeOneDay, Double[,] DBArray, DateTime[] dt, int DataNameIndex)
        {




            Graphics g;
            Bitmap image;
            Pen p;
            SolidBrush drawBrush = new SolidBrush(Color.LightYellow);
            image = new Bitmap(pictureBox1.Width, pictureBox1.Height);
            g = Graphics.FromImage(image);
            p = new Pen(Color.LightGray, 1);
            // The 24-hour board has a fixed width of 1800 pixels, from x 90 to 1890, with one
            // 75-pixel column per hour.
            if (RangeOneDay)
            {
                Rectangle r = new Rectangle(40, 0, 1860, 360);
                g.FillRectangle(drawBrush, r);
                // Six horizontal lines at y 55 to 305 in 50-pixel steps, labelled 250 down to 0.
                // With the top line at y 5, the scale reads 0 to 300 at one pixel per unit,
                // matching y = 305 - value below.
                for (int i = 1; i < 7; i++)
                {
                    g.DrawLine(p, 90, 5 + 50 * i, 1890, 5 + 50 * i);
                    g.DrawString(Convert.ToString(50 * (6 - i)), new Font("Times New Roman", 10),
                          new SolidBrush(Color.Black), 60f, 47 + 50 * (i - 1));
                }
                g.DrawLine(p, 90, 5, 1890, 5);

                int indexWidth = 75;
                for (int i = 0; i < 24; i++)
                {
                    g.DrawLine(p, 90 + indexWidth * i, 5, 90 + indexWidth * i, 305);
                    g.DrawString(Convert.ToString(i), new Font("Times New Roman", 10),
                        new SolidBrush(Color.Black), 85 + indexWidth * i, 310f);
                }
                g.DrawLine(p, 90 + indexWidth * 24, 5, 90 + indexWidth * 24, 305);
                g.DrawString("(Hour)", new Font("Times New Roman", 10),
                       new SolidBrush(Color.Black), 950f, 330f);

            }
            else
            {
                // Same sizing as LoadDBToArray, which has already given pictureBox1 this width, so
                // the bitmap created above matches it.
                int boardlength = boardLength[INDEX / 4]; 
                this.Width = boardlength+105;
                this.pictureBox1.Width = boardlength+100;
                if (boardlength < 961) 
                    this.Width = 1000;
                if (boardlength > 1700)
                {
                    this.Width = Screen.PrimaryScreen.WorkingArea.Width;
                    this.pictureBox1.Width = 1900;
                }
                Rectangle r = new Rectangle(40, 0, boardlength+100, 360);
                g.FillRectangle(drawBrush, r);
                for (int i = 1; i < 7; i++)
                {
                    g.DrawLine(p, 90, 5 + 50 * i, boardlength + 90, 5 + 50 * i);
                    g.DrawString(Convert.ToString(50 * (6 - i)), new Font("Times New Roman", 10),
                          new SolidBrush(Color.Black), 60f, 47 + 50 * (i - 1));
                }
                g.DrawLine(p, 90, 5, boardlength + 90, 5);

           

                // Columns are numbered from the right edge, the window's end, counting back in
                // time. Example: 2hr gives 24 columns of 1200 / 24 = 50 pixels, labelled 0, 5, 10
                // ... 115 (Min) from x 1290 leftward.
                int width = TimeRangeIndex[INDEX]/Block[INDEX];
                int indexWidth = boardlength/width; 
                for (int i = 0; i < width; i++)
                {
                    g.DrawLine(p, 90 + boardlength - indexWidth * i, 5, 90 + boardlength - indexWidth * i, 305);
                    g.DrawString(Convert.ToString(i*Mul[INDEX]), new Font("Times New Roman", 10),
                        new SolidBrush(Color.RosyBrown), 85 + boardlength - indexWidth * i, 310f);
                }
                // The loop stops one column short of the left edge, so the edge line at x 90 is
                // drawn here.
                g.DrawLine(p, 90,5, 90, 305);
                g.DrawString(TimeScale[INDEX], new Font("Times New Roman", 10),
                      new SolidBrush(Color.Black), boardlength/2+50 , 330f);



            }

            // With no row at all there is nothing to show. A single row is the hidden grid's new-row
            // line alone, which the else below reports as no data.
            if (dt.Length < 1)
                return;

            if (dt.Length > 1)
            {
                

                
                label5.Visible = false;
                // One slot per grid row except the trailing new-row entry.
                TotalSeconds = new double[dt.Length-1];
                TotalSecondsBlank = new int[dt.Length - 1];


                // false is passed, so each offset is measured from StartTime as PastTime set it.
                dtToTotalSeconds(dt, false);



               if (RangeOneDay)
                {
              


               

                    // Two passes: the first counts kept samples so binDBArray is sized exactly,
                    // and the second fills it using the same test.
                    int count =0;
                    for (int i = 0; i < TotalSeconds.Length; i++)
                    {
                        if (TotalSeconds[i] == 0)
                            continue;
                        // 48 seconds per pixel fits 86,400 seconds into 1800 pixels. Only offsets
                        // with remainder 0 or 1 are kept, and zero offsets are dropped above.
                        // Example: 3600 seconds is kept and lands at x 75, the one-hour line.
                        if (TotalSeconds[i] % 48 == 0 || TotalSeconds[i] % 48 == 1)
                        {
                             count++;
                            
                        }
                    
                    }
                    int[,] binDBArray = new int[count, 5];
                    int bIndex =0;
                    for (int i = 0; i < TotalSeconds.Length; i++)
                    {
                        if (TotalSeconds[i] == 0)
                            continue;
                        if (TotalSeconds[i] % 48 == 0 || TotalSeconds[i] % 48 == 1)
                        {
                            // Integer division gives the pixel column. Values are rounded to short
                            // and used directly as pixel heights.
                            binDBArray[bIndex, 0] = Convert.ToInt32(TotalSeconds[i]) / 48;
                            for (int j = 0; j < 4; j++)
                            {
                                if (j == 0)
                                    binDBArray[bIndex, 1] = Convert.ToInt16(DBArray[i, 0]);
                                else if (j == 1)
                                    binDBArray[bIndex, 2] = Convert.ToInt16(DBArray[i, 1]);
                                else if (j == 2)
                                    binDBArray[bIndex, 3] = Convert.ToInt16(DBArray[i, 2]);
                                else
                                    binDBArray[bIndex, 4] = Convert.ToInt16(DBArray[i, 3]);

                            }
                            bIndex++;
                        }

                    }
                    // Pairs point i with point i + 1, so the loop ends one point before the last;
                    // with fewer than two kept points nothing is drawn.
                    for (int i = 0; i < binDBArray.GetLength(0)-1; i++)
                    {
                       
                            if (DataNameIndex == 0)
                            {

                                // Only adjacent columns, less than 2 pixels apart, are joined; at
                                // 48 seconds per pixel any larger gap leaves a break in the trace.
                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] < 2)
                                {
                                    // Series colours: column 1 blue, 2 red, 3 green, 4 purple,
                                    // matching Legend1 to Legend4. y = 305 - value puts 0 on the
                                    // bottom grid line.
                                    p = new Pen(Color.Blue, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 1]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 1]);

                                    g.DrawLine(p, point1, point2);


                                    p = new Pen(Color.Red, 2);
                                    point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 2]);
                                    point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 2]);

                                    g.DrawLine(p, point1, point2);


                                    p = new Pen(Color.Green, 2);
                                    point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 3]);
                                    point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 3]);

                                    g.DrawLine(p, point1, point2);


                                    p = new Pen(Color.Purple, 2);
                                    point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 4]);
                                    point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 4]);

                                    g.DrawLine(p, point1, point2);
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (DataNameIndex == 1)
                            {

                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] < 2)
                                {
                                    p = new Pen(Color.Blue, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 1]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 1]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (DataNameIndex == 2)
                            {

                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] < 2)
                                {
                                    p = new Pen(Color.Red, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 2]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 2]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (DataNameIndex == 3)
                            {
                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] < 2)
                                {
                                    p = new Pen(Color.Green, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 3]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 3]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {

                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] < 2)
                                {
                                    p = new Pen(Color.Purple, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 4]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 4]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }
                        


                    }

                }
                else
                {
                    // Seconds per pixel for the range: 0.1 for 1 minute, then 1, 2, 3, 3, 6, 12,
                    // 18, 24 and 48 for the rest. Only the 1 minute range falls below 1.
                    double temp = Convert.ToDouble(TimeRangeIndex[INDEX]) / Convert.ToDouble(boardLength[INDEX / 4]);
                    if (temp < 1)
                    {
                        // Reached only with INDEX 0, where INDEX and INDEX / 4 are both 0, so TIME
                        // is 600 / 60 = 10 pixels per second.
                        double TIME = Convert.ToDouble(boardLength[INDEX]) / Convert.ToDouble(TimeRangeIndex[INDEX/4]);
                        // Sized to all rows, since this path filters nothing.
                        int[,] binDBArray = new int[TotalSeconds.Length, 5];


                    
                        // Every row is kept here, zero offsets included, and x is seconds times
                        // 10.
                        for (int i = 0; i < TotalSeconds.Length; i++)
                        {
                            {
                               
                                binDBArray[i, 0] = Convert.ToInt32(TotalSeconds[i] * TIME);
                                binDBArray[i, 1] = Convert.ToInt16(DBArray[i, 0]);
                                binDBArray[i, 2] = Convert.ToInt16(DBArray[i, 1]);
                                binDBArray[i, 3] = Convert.ToInt16(DBArray[i, 2]);
                                binDBArray[i, 4] = Convert.ToInt16(DBArray[i, 3]);
                                   
                                
                            } 

                        }
                        // Same pairing of i with i + 1 as the other paths, so at least two points
                        // are needed for any line.
                        for (int i = 0; i < binDBArray.GetLength(0) - 1; i++)
                        {
                        
                            if (DataNameIndex == 0)
                            {

                                // Joins samples up to 150 pixels apart, which at 10 pixels per
                                // second is 15 seconds.
                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] <= 150)
                                {
                                    p = new Pen(Color.Blue, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 1]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 1]);

                                    g.DrawLine(p, point1, point2);


                                    p = new Pen(Color.Red, 2);
                                    point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 2]);
                                    point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 2]);

                                    g.DrawLine(p, point1, point2);


                                    p = new Pen(Color.Green, 2);
                                    point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 3]);
                                    point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 3]);

                                    g.DrawLine(p, point1, point2);


                                    p = new Pen(Color.Purple, 2);
                                    point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 4]);
                                    point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 4]);

                                    g.DrawLine(p, point1, point2);
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (DataNameIndex == 1)
                            {

                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] <= 150)
                                {
                                    p = new Pen(Color.Blue, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 1]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 1]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (DataNameIndex == 2)
                            {

                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] <= 150)
                                {
                                    p = new Pen(Color.Red, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 2]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 2]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (DataNameIndex == 3)
                            {
                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] <= 150)
                                {
                                    p = new Pen(Color.Green, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 3]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 3]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {

                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] <= 150)
                                {
                                    p = new Pen(Color.Purple, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 4]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 4]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }

                        }
                    }
                    else
                    {
                        // Same two-pass count and fill as the 24-hour path, without the remainder
                        // test; rows at offset zero are still left out.
                        int count = 0;
                        for (int i = 0; i < TotalSeconds.Length ; i++)
                        {
                            if (TotalSeconds[i] == 0)
                                continue;
                            {
                                count++;

                            }

                        }
                         int[,] binDBArray = new int[count, 5];
                      
                         int bIndex = 0;
                        for (int i = 0; i < TotalSeconds.Length; i++)
                        {
                            if (TotalSeconds[i] == 0)
                                continue;
                            {
                                // Offset divided by seconds per pixel, rounded by Convert.ToInt32.
                                // Example: 2hr has 6 seconds per pixel, so 3600 seconds lands at x
                                // 600, and the window end lands at the right edge, x 1200.
                                binDBArray[bIndex, 0] = Convert.ToInt32(TotalSeconds[i] / temp);
                                for (int j = 0; j < 4; j++)
                                {
                                    if (j == 0)
                                        binDBArray[bIndex, 1] = Convert.ToInt16(DBArray[i, 0]);
                                    else if (j == 1)
                                        binDBArray[bIndex, 2] = Convert.ToInt16(DBArray[i, 1]);
                                    else if (j == 2)
                                        binDBArray[bIndex, 3] = Convert.ToInt16(DBArray[i, 2]);
                                    else
                                        binDBArray[bIndex, 4] = Convert.ToInt16(DBArray[i, 3]);

                                }
                                bIndex++;
                            }

                        }
                        // Pairs point i with point i + 1; fewer than two kept points draw nothing.
                        for (int i = 0; i < binDBArray.GetLength(0) - 1; i++)
                        {

                            if (DataNameIndex == 0)
                            {

                                // Joins samples up to 30 pixels apart: at 6 seconds per pixel for
                                // 2hr that is 180 seconds, and at 48 for 24hr it is 24 minutes.
                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] <= 30)
                                {
                                    p = new Pen(Color.Blue, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 1]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 1]);

                                    g.DrawLine(p, point1, point2);


                                    p = new Pen(Color.Red, 2);
                                    point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 2]);
                                    point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 2]);

                                    g.DrawLine(p, point1, point2);


                                    p = new Pen(Color.Green, 2);
                                    point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 3]);
                                    point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 3]);

                                    g.DrawLine(p, point1, point2);


                                    p = new Pen(Color.Purple, 2);
                                    point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 4]);
                                    point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 4]);

                                    g.DrawLine(p, point1, point2);
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (DataNameIndex == 1)
                            {

                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] <= 30)
                                {
                                    p = new Pen(Color.Blue, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 1]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 1]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (DataNameIndex == 2)
                            {

                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] <= 30)
                                {
                                    p = new Pen(Color.Red, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 2]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 2]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (DataNameIndex == 3)
                            {
                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] <= 30)
                                {
                                    p = new Pen(Color.Green, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 3]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 3]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {

                                if (binDBArray[i + 1, 0] - binDBArray[i, 0] <= 30)
                                {
                                    p = new Pen(Color.Purple, 2);
                                    Point point1 = new Point(binDBArray[i, 0] + 90, 305 - binDBArray[i, 4]);
                                    Point point2 = new Point(binDBArray[i + 1, 0] + 90, 305 - binDBArray[i + 1, 4]);

                                    g.DrawLine(p, point1, point2);

                                }
                                else
                                {
                                    continue;
                                }
                            }

                        }
                    }
                }

            }
            else
            {
                // The red notice stands in for the traces. The new bitmap with the empty grid
                // still replaces the grey board below.
                label5.Visible = true;
                label5.Text = Form1.words[118]+"!";
                label5.ForeColor = Color.Red;
            }



            // The legend follows the series choice even when nothing was drawn. DataNameIndex 0
            // maps to ChooseLegend(1), which shows all four entries, and any value outside 0-4
            // leaves the legend as it was.
            if (DataNameIndex == 0)
            {
                ChooseLegend(1);
            }
            else if (DataNameIndex == 1)
            {
                ChooseLegend(2);
            }
            else if (DataNameIndex == 2)
            {
                ChooseLegend(3);
            }
            else if (DataNameIndex == 3)
            {
                ChooseLegend(4);
            }
            else if (DataNameIndex == 4)
            {
                ChooseLegend(5);
            }



            pictureBox1.Image = image;

        }

        /// <summary>
        /// Fills TotalSeconds for every entry of tempdt except the last, matching the one-shorter
        /// array paint allocated.
        /// </summary>
        private void dtToTotalSeconds(DateTime[] tempdt,bool RangeOneDay)
        {
            
            
                
            if (RangeOneDay)
            {
                for (int i = 0; i < tempdt.Length - 1; i++)
                {
                    int H0 = Convert.ToInt16(tempdt[i].Hour);
                    int M0 = Convert.ToInt16(tempdt[i].Minute);
                    int S0 = Convert.ToInt16(tempdt[i].Second);
                    TimeSpan t0 = new TimeSpan(H0, M0, S0);
                    TotalSeconds[i] = t0.TotalSeconds;

                }
            }
            else
            {
                // Each row becomes days-of-month plus time of day, minus the same span for the
                // window start.
                double StartSecond = StartTime.TotalSeconds;
                for (int i = 0; i < tempdt.Length - 1; i++)
                {
                    int day = Convert.ToInt16(tempdt[i].Day);
                    // A row in a later month or year is pushed past the start month's last day.
                    // Example: start 2015/05/31 23:00:00 and row 2015/06/01 00:30:00 give day 1 +
                    // 31 = 32, and 32 days 00:30 minus 31 days 23:00 is 5,400 seconds.
                    if (tempdt[i].Month > thePastTime.Month||tempdt[i].Year > thePastTime.Year)
                        day =day + DateTime.DaysInMonth(thePastTime.Year , thePastTime.Month );
                    int H0 = Convert.ToInt16(tempdt[i].Hour);
                    int M0 = Convert.ToInt16(tempdt[i].Minute);
                    int S0 = Convert.ToInt16(tempdt[i].Second);
                    TimeSpan t0 = new TimeSpan(day , H0, M0, S0);
                    TotalSeconds[i] = t0.TotalSeconds - StartSecond;

                }
            }
        }
        /// <summary>
        /// Argument 1 shows all four legend entries, and 2-5 show the single matching one. The
        /// entries shown before are hidden first.
        /// </summary>
        private void ChooseLegend(int i)
        {
            ClearLegend();
            if (i == 1)
            {
                Legend1();
                Legend2();
                Legend3();
                Legend4();
            }
            else if (i == 2)
            {
                Legend1();
            }
            else if (i == 3)
            {
                Legend2();
            }
            else if (i == 4)
            {
                Legend3();
            }
            else if (i == 5)
            {
                Legend4();
            }
        }

        /// <summary>
        /// Hides all four legend pictures and labels; each LegendN then shows its own pair again.
        /// </summary>
        private void ClearLegend()
        {
            pictureBox2.Visible = false;
            pictureBox3.Visible = false;
            pictureBox4.Visible = false;
            pictureBox5.Visible = false;
            label1.Visible = false;
            label2.Visible = false;
            label3.Visible = false;
            label4.Visible = false;

        }

        /// <summary>
        /// Shows label1 with a blue sample line drawn on a fresh bitmap the size of pictureBox2.
        /// The label text is reloaded from the word list on each call.
        /// </summary>
        private void Legend1()
        {


            label1.Visible = true;
            pictureBox2.Visible = true;


            // The sample runs from (1,8) to (20,8) scaled by DpiX / 96. At 144 dpi the factor is
            // 1.5, giving (2,12) to (30,12) after rounding.
            float dpi = this.CreateGraphics().DpiX;
            float ff = Convert.ToSingle(dpi / 96);
            label1.Text = Form1.words[49];

            Bitmap image100;
            image100 = new Bitmap(pictureBox2.Width, pictureBox2.Height);
            Pen p;

            Graphics g100 = Graphics.FromImage(image100);
            p = new Pen(Color.Blue, 3);
            g100.DrawLine(p, Convert.ToInt16(1f * ff), Convert.ToInt16(8f * ff), Convert.ToInt16(20f * ff), Convert.ToInt16(8f * ff));

            pictureBox2.Image = image100;
        }

        /// <summary>
        /// Same as Legend1, for label2 with a red line on pictureBox3.
        /// </summary>
        private void Legend2()
        {

            label2.Visible = true;
            pictureBox3.Visible = true;

            float dpi = this.CreateGraphics().DpiX;
            float ff = Convert.ToSingle(dpi / 96);
            label2.Text = Form1.words[50];

            Bitmap image100;
            image100 = new Bitmap(pictureBox3.Width, pictureBox3.Height);
            Pen p;

            Graphics g100 = Graphics.FromImage(image100);
            p = new Pen(Color.Red, 3);
            g100.DrawLine(p, Convert.ToInt16(1f * ff), Convert.ToInt16(8f * ff), Convert.ToInt16(20f * ff), Convert.ToInt16(8f * ff));

            pictureBox3.Image = image100;
        }

        /// <summary>
        /// Same as Legend1, for label3 with a green line on pictureBox4.
        /// </summary>
        private void Legend3()
        {
            label3.Visible = true;
            pictureBox4.Visible = true;

            float dpi = this.CreateGraphics().DpiX;
            float ff = Convert.ToSingle(dpi / 96);
            label3.Text = Form1.words[51];

            Bitmap image100;
            image100 = new Bitmap(pictureBox4.Width, pictureBox4.Height);
            Pen p;

            Graphics g100 = Graphics.FromImage(image100);
            p = new Pen(Color.Green, 3);
            g100.DrawLine(p, Convert.ToInt16(1f * ff), Convert.ToInt16(8f * ff), Convert.ToInt16(20f * ff), Convert.ToInt16(8f * ff));

            pictureBox4.Image = image100;
        }

        /// <summary>
        /// Same as Legend1, for label4 with a purple line on pictureBox5.
        /// </summary>
        private void Legend4()
        {
            label4.Visible = true;
            pictureBox5.Visible = true;

            float dpi = this.CreateGraphics().DpiX;
            float ff = Convert.ToSingle(dpi / 96);
            label4.Text = Form1.words[53];

            Bitmap image100;
            image100 = new Bitmap(pictureBox5.Width, pictureBox5.Height);
            Pen p;

            Graphics g100 = Graphics.FromImage(image100);
            p = new Pen(Color.Purple, 3);
            g100.DrawLine(p, Convert.ToInt16(1f * ff), Convert.ToInt16(8f * ff), Convert.ToInt16(20f * ff), Convert.ToInt16(8f * ff));

            pictureBox5.Image = image100;
        }

        private void OscillographForm_SizeChanged(object sender, EventArgs e)
        {
            // Keeps panel1 30 pixels narrower than the form. It runs whenever LoadDBToArray or
            // paint set this.Width.
            this.panel1.Width = this.Width - 30;
        }

        private void comboBox10_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!firstTimeOpen)
            {
                // Same disable step as button32_Click. LoadDBToArray re-enables the controls on
                // success, and on this path the typed time gets no check beforehand.
                this.comboBox21.Enabled = false;
                this.comboBox22.Enabled = false;
                this.comboBox10.Enabled = false;
                this.button32.Enabled = false;

                LoadDBToArray();
            }
            else
            {
                firstTimeOpen = false;
            }
        }

        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            // Stopped during the load because LoadDBToArray shows message boxes, whose message
            // loop could otherwise let the next 10-second tick start another load inside this one.
            // Re-enabling starts a fresh interval.
            this.timerRefresh.Enabled = false;
            LoadDBToArray();
            this.timerRefresh.Enabled = true;
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // The timer runs only while checkBox1 is checked; the designer leaves the timer off
            // and the box hidden.
            this.timerRefresh.Enabled = this.checkBox1.Checked;
        }
    }
}
