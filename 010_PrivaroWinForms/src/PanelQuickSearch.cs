#region Using Namespaces

using System;
using System.Collections.Generic;
using System.Windows.Forms;

#endregion

namespace Privaro.WinForms
{
    ///<summary>
    ///  User control that allow to look for a string in a ListView
    ///</summary>
    internal class PanelQuickSearch : UserControl
    {
        /// <summary>
        /// Debounces live search: each keystroke restarts this timer, and the search is raised only
        /// once typing pauses for the full interval.
        /// </summary>
        private readonly Timer _searchChangedTimer;
        private Control controlGetFocusBack;

        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="controlGetFocusBackArg"></param>
        public PanelQuickSearch(Control controlGetFocusBackArg)
        {
            InitializeComponent();
            Dock = DockStyle.Bottom;
            controlGetFocusBack = controlGetFocusBackArg;
            // The tooltip is owned by this container, so Dispose releases it along with the panel.
            components = new System.ComponentModel.Container();
            var toolTip = new ToolTip(components);
            toolTip.SetToolTip(uxCloseButton, Strings.strCloseSearchToolbar);
            _searchChangedTimer = new Timer(components);
            _searchChangedTimer.Tick += searchChangedTimeUp;
            // Delay in milliseconds. Typing "abc" quickly raises a single search 1.5 s after the
            // last key, not three searches.
            _searchChangedTimer.Interval = 1500;
            _searchChangedTimer.Enabled = false;
        }

        /// <summary>
        /// Show the the control, the toolbar is shown at the bottom
        /// with the focus on the text box
        /// </summary>
        public new void Show()
        {
            // Selecting all lets new typing overwrite the previous search. OnGotFocus repeats this
            // once the panel itself receives focus. The panel is shown first: a hidden text box
            // takes no focus.
            uxToFindTextBox.SelectAll();
            base.Show();
            uxToFindTextBox.Focus();
        }

        

        /// <summary>
        ///  Adjust the size of the control
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Lays controls out left to right, each starting at the right edge of the previous
            // one. Each is centred vertically by GetY.
            uxQuickFindLabel.Location = new System.Drawing.Point(uxCloseButton.Right, GetY(uxQuickFindLabel));
            uxToFindTextBox.Location = new System.Drawing.Point(uxQuickFindLabel.Right, GetY(uxToFindTextBox));
            uxOnLabel.Location = new System.Drawing.Point(uxToFindTextBox.Right, GetY(uxOnLabel));
            uxColumnsComboBox.Location = new System.Drawing.Point(uxOnLabel.Right, GetY(uxColumnsComboBox));
            // A 10 pixel gap separates the navigation buttons from the column selector.
            uxNextButton.Location = new System.Drawing.Point(uxColumnsComboBox.Right + 10, GetY(uxNextButton));
            uxPreviousButton.Location = new System.Drawing.Point(uxNextButton.Right, GetY(uxPreviousButton));
        }

        private int GetY(Control control)
        {
            // Vertical offset that centres the control. For example, Height 30 and control height
            // 20 give y = 5.
            return (Height - control.Height)/2;
        }

        private void UxToFindTextBox_TextChanged(object sender, EventArgs e)
        {
            // Without a selected column no search can be raised, so text changes are not timed.
            if (uxColumnsComboBox.SelectedValue != null)
            {
                // Stop before Start resets the countdown, so each change pushes the search back a
                // full interval.
                _searchChangedTimer.Stop();
                _searchChangedTimer.Enabled = true;
                _searchChangedTimer.Start();
            }
        }

        private void searchChangedTimeUp(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per pause rather than repeatedly.
            _searchChangedTimer.Stop();
            _searchChangedTimer.Enabled = false;
            // The columns may have been reloaded with none selected while the timer ran.
            if (uxColumnsComboBox.SelectedValue != null)
                OnSearchChanged(uxToFindTextBox.Text, uxColumnsComboBox.SelectedValue.ToString(),
                                SearchDirection.None);
        }

        /// <summary>
        ///  Delegate for the search callback
        /// </summary>
        public delegate void SearchHandler(string search, string columnName, SearchDirection searchDirection);

        /// <summary>
        ///  Event SearchChanged that represent a search callback
        /// </summary>
        public event SearchHandler SearchChanged;

        /// <summary>
        ///   Event SearchChanged will be raised with parameters indicated on search event
        /// </summary>
        /// <param name="search"></param>
        /// <param name="columnName"></param>
        /// <param name="searchDirection"></param>
        public void OnSearchChanged(string search, string columnName, SearchDirection searchDirection)
        {
            // The check guards against raising the event when nothing is subscribed.
            if (SearchChanged != null)
            {
                SearchChanged(search, columnName, searchDirection);
            }
        }

        /// <summary>
        ///  On leave hide the control and put the focus on the control that raised it
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLeave(EventArgs e)
        {
            // Any move of focus out of the panel closes the search bar and returns focus to the
            // list.
            base.OnLeave(e);
            Hide();
            controlGetFocusBack.Focus();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            uxToFindTextBox.SelectAll();
            uxToFindTextBox.Focus();
        }

        private void UxToFindTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Escape both close the bar; neither raises a search. A delayed search
            // already pending still fires after the bar hides.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
            {
                Hide();
                controlGetFocusBack.Focus();
            }
        }

        /// <summary>
        ///  Get or set the text into the text box
        /// </summary>
        public String Search
        {
            get { return uxToFindTextBox.Text; }

            set { uxToFindTextBox.Text = value; }
        }

      
        /// <summary>
        ///  Hide the control and put the focus on the control that raised it
        /// </summary>
        private void UxCloseButton_Click(object sender, EventArgs e)
        {
            Hide();
            controlGetFocusBack.Focus();
        }

        /// <summary>
        ///  Load the ComboBox that represents the columns of the ListView
        /// </summary>
        public void LoadVisibleColumnsComboBox()
        {
            // The displayed column text is remembered so the selection can be restored after the
            // items are rebound.
            string text = uxColumnsComboBox.Text;
            // The cast requires the focus-back control to be a ListView.
            var columnsListView = (ListView) controlGetFocusBack;
            // get the columns of the listview that are visible
            var comboItems = new List<StringItem>();
            foreach (ColumnHeader columnHeader in columnsListView.Columns)
            {
                // Columns with zero width are treated as hidden and cannot be searched.
                if (columnHeader.Width > 0)
                {
                    comboItems.Add(new StringItem(columnHeader.Name, columnHeader.Text));
                }
            }
            //adapt combobox that represent the columns
            uxColumnsComboBox.DisplayMember = "ItemData";
            // The members are set before DataSource so binding uses them. SelectedValue comes from
            // the item's Name member and is passed to handlers as columnName.
            uxColumnsComboBox.ValueMember = "Name";
            uxColumnsComboBox.DataSource = comboItems;
            // The previous column is reselected only on an exact text match. Otherwise the
            // binding's default selection stands. With no visible columns, SelectedValue stays
            // null and searches are suppressed.
            if (text != "")
            {
                int index = uxColumnsComboBox.FindStringExact(text);
                if (index > -1)
                {
                    uxColumnsComboBox.SelectedItem = uxColumnsComboBox.Items[index];
                }
            }
        }

        private void uxNextButton_Click(object sender, EventArgs e)
        {
            // Next and Previous search immediately, bypassing the delay timer.
            if (uxColumnsComboBox.SelectedValue != null)
            {
                OnSearchChanged(uxToFindTextBox.Text, uxColumnsComboBox.SelectedValue.ToString(),
                                SearchDirection.Next);
            }
        }

        private void uxPreviousButton_Click(object sender, EventArgs e)
        {
            if (uxColumnsComboBox.SelectedValue != null)
            {
                OnSearchChanged(uxToFindTextBox.Text, uxColumnsComboBox.SelectedValue.ToString(),
                                SearchDirection.Previous);
            }
        }

        /// <summary>
        ///  Sense de recerca, synchronic o non.
        /// </summary>
        public enum SearchDirection
        {
            /// <summary>
            ///  Search synchronic
            /// </summary>
            None = 0,

            /// <summary>
            ///  Search next asynchronic
            /// </summary>
            Next,

            /// <summary>
            /// Search previous asynchronic
            /// </summary>
            Previous
        } ;

        #region Designer Stuff

        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private TextBox uxToFindTextBox;
        private Label uxQuickFindLabel;

        /// <summary>
        ///  Clean up any resources being used
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion


        /// <summary>
        ///  The windows Form Designer is unable to modify this method
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof (PanelQuickSearch));
            uxToFindTextBox = new System.Windows.Forms.TextBox();
            uxQuickFindLabel = new System.Windows.Forms.Label();
            uxCloseButton = new System.Windows.Forms.Button();
            uxOnLabel = new System.Windows.Forms.Label();
            uxColumnsComboBox = new System.Windows.Forms.ComboBox();
            uxPreviousButton = new System.Windows.Forms.Button();
            uxNextButton = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // uxToFindTextBox
            // 
            resources.ApplyResources(uxToFindTextBox, "uxToFindTextBox");
            uxToFindTextBox.Name = "uxToFindTextBox";
            uxToFindTextBox.TextChanged += new System.EventHandler(UxToFindTextBox_TextChanged);
            uxToFindTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(UxToFindTextBox_KeyDown);
            // 
            // uxQuickFindLabel
            // 
            resources.ApplyResources(uxQuickFindLabel, "uxQuickFindLabel");
            uxQuickFindLabel.Name = "uxQuickFindLabel";
            // 
            // uxCloseButton
            // 
            resources.ApplyResources(uxCloseButton, "uxCloseButton");
            uxCloseButton.FlatAppearance.BorderSize = 0;
            uxCloseButton.Image = global::Privaro.WinForms.Properties.Resources.CloseForm;
            uxCloseButton.Name = "uxCloseButton";
            uxCloseButton.UseVisualStyleBackColor = true;
            uxCloseButton.Click += new System.EventHandler(UxCloseButton_Click);
            // 
            // uxOnLabel
            // 
            resources.ApplyResources(uxOnLabel, "uxOnLabel");
            uxOnLabel.Name = "uxOnLabel";
            // 
            // uxColumnsComboBox
            // 
            uxColumnsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            uxColumnsComboBox.FormattingEnabled = true;
            resources.ApplyResources(uxColumnsComboBox, "uxColumnsComboBox");
            uxColumnsComboBox.Name = "uxColumnsComboBox";
            // 
            // uxPreviousButton
            // 
            resources.ApplyResources(uxPreviousButton, "uxPreviousButton");
            uxPreviousButton.Name = "uxPreviousButton";
            uxPreviousButton.UseVisualStyleBackColor = true;
            uxPreviousButton.Click += new System.EventHandler(uxPreviousButton_Click);
            // 
            // uxNextButton
            // 
            resources.ApplyResources(uxNextButton, "uxNextButton");
            uxNextButton.Name = "uxNextButton";
            uxNextButton.UseVisualStyleBackColor = true;
            uxNextButton.Click += new System.EventHandler(uxNextButton_Click);
            // 
            // PanelQuickSearch
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Controls.Add(uxPreviousButton);
            Controls.Add(uxNextButton);
            Controls.Add(uxColumnsComboBox);
            Controls.Add(uxOnLabel);
            Controls.Add(uxToFindTextBox);
            Controls.Add(uxQuickFindLabel);
            Controls.Add(uxCloseButton);
            Name = "PanelQuickSearch";
            ResumeLayout(false);
            PerformLayout();
        }

        private Button uxCloseButton;
        private Label uxOnLabel;
        private ComboBox uxColumnsComboBox;
        private Button uxPreviousButton;
        private Button uxNextButton;
    }
}
