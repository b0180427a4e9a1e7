/*
 * Dialog for editing one registry value's data as text, either as space-separated hex bytes or as
 * a multi-string list with one entry per line. The constructor fixes the mode. In binary mode,
 * KeyPress filters and uppercases each typed character and inserts the separating space,
 * TextChanged normalizes pasted or edited text, and the OK handler checks the "XX XX" layout and
 * selects the first bad character. In multi-string mode only the OK handler acts, rewriting line
 * breaks. RegData reads and writes the text box directly, so each assignment raises TextChanged
 * again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Privaro.WinForms
{
    public partial class RegDataEditor : Form
    {
        /// <summary>
        /// Reads and writes the data text box itself; in binary mode every set passes through
        /// uxRegDataTextBox_TextChanged.
        /// </summary>
        public string RegData
        {
            get { return uxRegDataTextBox.Text; }
            set { uxRegDataTextBox.Text = value; }
        }

        /// <summary>
        /// After construction this holds only BINARY_TYPE or MULTI_SZ_TYPE; any other requested
        /// type falls back to BINARY_TYPE.
        /// </summary>
        private int _type;
        public const int BINARY_TYPE = 0;
        public const int MULTI_SZ_TYPE = 1;

        /// <summary>
        /// Shown by the error provider next to the data box when the binary check in
        /// uxOKButton_Click fails.
        /// </summary>
        private string _errorMessage;
        private ErrorProviderEx uxErrorProvider;

        public RegDataEditor(string formTitle, int type, string valueName, string errorMessage)
        {
            InitializeComponent();

            uxErrorProvider = new ErrorProviderEx();
            this.Text = formTitle;
            _type = RegDataEditor.BINARY_TYPE;
            if ((type == RegDataEditor.BINARY_TYPE) || (type == RegDataEditor.MULTI_SZ_TYPE))
            {
                _type = type;
            }
            uxRegValueNameTextBox.Text = valueName;
            _errorMessage = errorMessage;
        }

        private void uxRegDataTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter (13) is mapped to 0 only in this local copy, so it skips the filter below
            // while the key itself still reaches the box, as do space and other control keys.
            int c = e.KeyChar;
            if (_type == RegDataEditor.BINARY_TYPE)
            {
                if (c == 13)
                    c = 0;
                if (c > 32)
                {
                    // Accepts only the ASCII codes of '0'-'9', 'A'-'F' and 'a'-'f'; any other
                    // printable key is swallowed by setting KeyChar to '\0'.
                    if (((c >= 48) && (c <= 57)) || ((c >= 65) && (c <= 70)) || ((c >= 97) && (c <= 102)))
                    {
                        if ((c >= 97) && (c <= 102))
                        {
                            // Lowercase and uppercase letters differ by 32, so 'a' (97) becomes
                            // 'A' (65).
                            e.KeyChar = (char)(c - 32);
                        }
                        // In the "XX " layout, positions 2, 5, 8 and so on hold the separating
                        // space, so a digit typed there gets a space inserted before it. For
                        // example, with "AB" and the caret at 2, typing c inserts " C", suppresses
                        // the keystroke and leaves the caret at 4, right after the digit.
                        if (uxRegDataTextBox.SelectionStart % 3 == 2)
                        {
                            int i = uxRegDataTextBox.SelectionStart;
                            if (i == RegData.Length)
                            {
                                RegData = string.Format("{0} {1}{2}", RegData, e.KeyChar, '\0');
                                e.KeyChar = '\0';
                                uxRegDataTextBox.SelectionStart = i + 2;
                            }
                            else
                            {
                                RegData = string.Format("{0} {1}{2}", RegData.Substring(0, i), e.KeyChar, RegData.Substring(i));
                                uxRegDataTextBox.SelectionStart = i + 2;
                                e.KeyChar = '\0';
                            }
                            uxRegDataTextBox.SelectionLength = 0;
                        }
                    }
                    else
                    {
                        e.KeyChar = '\0';
                    }
                }
            }
        }

        private void uxRegDataTextBox_TextChanged(object sender, EventArgs e)
        {
            if (_type == RegDataEditor.BINARY_TYPE)
            {
                // Uppercases, drops slashes, line breaks and tabs, and turns commas and semicolons
                // into spaces, so pasted dumps such as "ab,cd;" become "AB CD ".
                string st = RegData;
                st = st.ToUpper();
                st = st.Replace("\\", "");
                st = st.Replace("/", "");
                st = st.Replace("\r\n", "");
                st = st.Replace("\r", "");
                st = st.Replace("\n", "");
                st = st.Replace("\t", "");
                st = st.Replace(',', ' ');
                st = st.Replace(';', ' ');
                // A single Replace of doubled spaces leaves "  " behind when three or more spaces
                // are in a row, hence the loop.
                while (st.Contains("  "))
                {
                    st = st.Replace("  ", " ");
                }
                // Writing only on a real change stops the nested TextChanged raised by this
                // assignment from recursing further.
                if (RegData != st)
                {
                    RegData = st;
                    uxRegDataTextBox.SelectionStart = RegData.Length;
                }
                uxRegDataTextBox.SelectionLength = 0;
            }
        }

        private void RegDataEditor_Shown(object sender, EventArgs e)
        {
            uxRegDataTextBox.Focus();
        }

        private void uxOKButton_Click(object sender, EventArgs e)
        {
            uxErrorProvider.Clear();
            bool seemWrong = false;
            int errorPos = -1;
            if (_type == RegDataEditor.BINARY_TYPE)
            {
                // The trimmed text is written back even when validation fails, and on success the
                // caller gets it with one trailing space.
                RegData = RegData.Trim();
                if (RegData.Length > 0)
                {
                    // The added space makes every byte a full three-character triplet. For
                    // example, "AB CD" becomes "AB CD ", with digits at 0,1,3,4 and spaces at 2,5;
                    // "ABC" becomes "ABC " and fails at position 2. Empty text skips the loop and
                    // is accepted.
                    RegData = string.Format("{0} ", RegData);
                }
                int n = RegData.Length;
                int i = 0;
                while (i < n)
                {
                    int m = i % 3;
                    char c = RegData[i];
                    if ((m == 0) || (m == 1))
                    {
                        // Only uppercase hex digits are accepted here, since TextChanged has
                        // already uppercased the text.
                        if ((c >= 48) && (c <= 57))
                        {
                        }
                        else if ((c >= 65) && (c <= 70))
                        {
                        }
                        else
                        {
                            errorPos = i;
                            seemWrong = true;
                            break;
                        }
                    }
                    else if (c != ' ')
                    {
                        errorPos = i;
                        seemWrong = true;
                        break;
                    }
                    i++;
                }
            }
            else
            {
                string crlf = string.Format("{0}{1}", '\r', '\n');
                string dblcrlf = string.Format("{0}{0}", crlf);
                // Appending a line break and then collapsing doubles leaves exactly one CRLF after
                // each entry and removes blank lines. For example, "a\r\n\r\nb" becomes
                // "a\r\nb\r\n". A bare LF (a typed Enter under Mono) is made a CRLF first.
                RegData = string.Format("{0}{1}", RegData.Replace(crlf, "\n").Replace("\n", crlf), crlf);
                // One pass is not enough: "\r\n\r\n\r\n" becomes "\r\n\r\n" after a single
                // Replace. Empty input ends up as a lone "\r\n".
                while (RegData.Contains(dblcrlf))
                {
                    RegData = RegData.Replace(dblcrlf, crlf);
                }
            }
            // Selecting the offending character lets the user see exactly where the triplet layout
            // breaks.
            if (seemWrong)
            {
                uxErrorProvider.SetError(uxRegDataTextBox, _errorMessage);
                uxRegDataTextBox.Focus();
                uxRegDataTextBox.SelectionStart = errorPos;
                uxRegDataTextBox.SelectionLength = 1;
            }
            // None keeps the dialog open; OK closes it (the OK button has no DialogResult of its
            // own).
            this.DialogResult = (seemWrong ? DialogResult.None : DialogResult.OK);
        }

        #region Code généré par le Concepteur Windows Form

        private System.ComponentModel.IContainer components;

        ///<summary>
        /// Nettoyage des ressources utilisées.
        ///</summary>
        ///<param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        ///<summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        ///</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RegDataEditor));
            this.uxRegValueNameLabel = new Label();
            this.uxRegValueNameTextBox = new TextBox();
            this.uxRegDataLabel = new Label();
            this.uxRegDataTextBox = new TextBox();
            this.uxOKButton = new Button();
            this.uxCancelButton = new Button();
            this.SuspendLayout();
            // 
            // uxRegValueNameLabel
            // 
            resources.ApplyResources(this.uxRegValueNameLabel, "uxRegValueNameLabel");
            this.uxRegValueNameLabel.Name = "uxRegValueNameLabel";
            // 
            // uxRegValueNameTextBox
            // 
            resources.ApplyResources(this.uxRegValueNameTextBox, "uxRegValueNameTextBox");
            this.uxRegValueNameTextBox.Name = "uxRegValueNameTextBox";
            this.uxRegValueNameTextBox.ReadOnly = true;
            // 
            // uxRegDataLabel
            // 
            resources.ApplyResources(this.uxRegDataLabel, "uxRegDataLabel");
            this.uxRegDataLabel.Name = "uxRegDataLabel";
            // 
            // uxRegDataTextBox
            // 
            resources.ApplyResources(this.uxRegDataTextBox, "uxRegDataTextBox");
            this.uxRegDataTextBox.Name = "uxRegDataTextBox";
            this.uxRegDataTextBox.TextChanged += new System.EventHandler(this.uxRegDataTextBox_TextChanged);
            this.uxRegDataTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.uxRegDataTextBox_KeyPress);
            // 
            // uxOKButton
            // 
            resources.ApplyResources(this.uxOKButton, "uxOKButton");
            this.uxOKButton.Name = "uxOKButton";
            this.uxOKButton.UseVisualStyleBackColor = true;
            this.uxOKButton.Click += new System.EventHandler(this.uxOKButton_Click);
            // 
            // uxCancelButton
            // 
            this.uxCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.uxCancelButton, "uxCancelButton");
            this.uxCancelButton.Name = "uxCancelButton";
            this.uxCancelButton.UseVisualStyleBackColor = true;
            // 
            // RegDataEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxCancelButton);
            this.Controls.Add(this.uxOKButton);
            this.Controls.Add(this.uxRegDataTextBox);
            this.Controls.Add(this.uxRegDataLabel);
            this.Controls.Add(this.uxRegValueNameTextBox);
            this.Controls.Add(this.uxRegValueNameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "RegDataEditor";
            this.ShowIcon = false;
            this.Shown += new System.EventHandler(this.RegDataEditor_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label uxRegValueNameLabel;
        private TextBox uxRegValueNameTextBox;
        private Label uxRegDataLabel;
        /// <summary>
        /// Edited data; its KeyPress and TextChanged handlers filter input only in binary mode.
        /// </summary>
        private TextBox uxRegDataTextBox;
        private Button uxOKButton;
        private Button uxCancelButton;
    }
}
