/*
 * Reads the unit count and the four unit names from config.co, and the numbered words of the
 * chosen language, into public static fields. It then shows a language list and buttons that open
 * the Data Log and Oscillograph windows. Choosing a language stores its number in
 * newGeneralForm.LanguageInd, reloads the words and tells each open window to change language.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace UserInterface
{
    /// <summary>
    /// The main window. It holds the units of config.co and the words of the chosen language for
    /// the other windows, opens the Data Log and the Oscillograph, and changes their language.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>The words of the current language, by number, from Language\*.txt.</summary>
        public static string[] words = new string[200];
        /// <summary>Line 1 of config.co: how many units there are.</summary>
        public static string MachineCount;
        /// <summary>The units' names: the first field of config.co's lines 2-5.</summary>
        public static string[] MachineName = new string[4];

        /// <summary>
        /// A position in the language list stands for the LanguageInd value at that position here
        /// and the file at the same position in LanguageFile: 0 is 11 (English), 1 is 12, 2 is 10.
        /// </summary>
        private static readonly int[] LanguageIndex = { 11, 12, 10 };
        private static readonly string[] LanguageFile = { "English", "TraditionalChinese", "SimplifiedChinese" };
        private readonly ComboBox Language = new ComboBox();
        private DataLogForm DataLog;
        private OscillographForm Oscillograph;

        public Form1()
        {
            string[] lines = File.ReadAllLines(Path.Combine(Application.StartupPath, "config.co"));
            MachineCount = lines[1];
            for (int i = 0; i < 4; i++)
            {
                MachineName[i] = lines[i + 2].Split(',')[0];
            }
            LoadWords();

            Text = "UPS";
            ClientSize = new Size(360, 40);
            Language.DropDownStyle = ComboBoxStyle.DropDownList;
            Language.Items.AddRange(new object[] { "English", "繁體中文", "简体中文" });
            // A LanguageInd not in LanguageIndex gives -1, so the list falls back to position 2,
            // as LoadWords does. The handler is attached only after this, so setting the start
            // position reloads nothing.
            int Index = Array.IndexOf(LanguageIndex, newGeneralForm.LanguageInd);
            Language.SelectedIndex = Index < 0 ? 2 : Index;
            Language.SelectedIndexChanged += new EventHandler(Language_SelectedIndexChanged);
            Button DataLogButton = new Button();
            DataLogButton.Text = "Data Log";
            DataLogButton.Click += new EventHandler(DataLogButton_Click);
            Button OscillographButton = new Button();
            OscillographButton.Text = "Oscillograph";
            OscillographButton.AutoSize = true;
            OscillographButton.Click += new EventHandler(OscillographButton_Click);
            FlowLayoutPanel Panel = new FlowLayoutPanel();
            Panel.Dock = DockStyle.Fill;
            Panel.Controls.AddRange(new Control[] { Language, DataLogButton, OscillographButton });
            Controls.Add(Panel);
        }

        private static void LoadWords()
        {
            int Index = Array.IndexOf(LanguageIndex, newGeneralForm.LanguageInd);
            // For example, LanguageInd 12 is position 1, so Language\TraditionalChinese.txt under
            // the program's folder is read.
            string File_ = Path.Combine(Path.Combine(Application.StartupPath, "Language"), LanguageFile[Index < 0 ? 2 : Index] + ".txt");
            // Starting with a fresh array means a number the new file lacks becomes null instead
            // of keeping the old language's word.
            words = new string[200];
            foreach (string Line in File.ReadAllLines(File_))
            {
                // Lines are NUMBER=TEXT. A line with no '=' or one starting with '=' is skipped,
                // and the text keeps everything after the first '='.
                int Equal = Line.IndexOf('=');
                if (Equal > 0)
                    words[int.Parse(Line.Substring(0, Equal))] = Line.Substring(Equal + 1);
            }
        }

        private void DataLogButton_Click(object sender, EventArgs e)
        {
            // Each window is kept once: reused while open and built again after closing has
            // disposed it.
            if (DataLog == null || DataLog.IsDisposed)
                DataLog = new DataLogForm();
            DataLog.Show();
            DataLog.Activate();
        }

        private void OscillographButton_Click(object sender, EventArgs e)
        {
            if (Oscillograph == null || Oscillograph.IsDisposed)
                Oscillograph = new OscillographForm();
            Oscillograph.Show();
            Oscillograph.Activate();
        }

        private void Language_SelectedIndexChanged(object sender, EventArgs e)
        {
            // LanguageInd is set before LoadWords, which reads it to choose the file.
            newGeneralForm.LanguageInd = LanguageIndex[Language.SelectedIndex];
            LoadWords();
            if (DataLog != null && !DataLog.IsDisposed)
                DataLog.ChangeLanguage(true);
            if (Oscillograph != null && !Oscillograph.IsDisposed)
                Oscillograph.ChangeLanguage(true);
        }
    }
}
