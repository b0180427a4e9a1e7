using System;
using System.Windows.Forms;

namespace Privaro.WinForms
{
    public partial class NameForm : Form
    {
        private ErrorProviderEx _errorProvider;

        public string SelectedName
        {
            get { return uxNameTextBox.Text; }
            set { uxNameTextBox.Text = value; }
        }

        public NameForm()
        {
            InitializeComponent();
            _errorProvider = new ErrorProviderEx();
            uxNameTextBox.Focus();
        }

        private void uxOKButton_Click(object sender, EventArgs e)
        {
            _errorProvider.Clear();
            // Whitespace-only input counts as empty.
            if (uxNameTextBox.Text.Trim().Length == 0)
            {
                _errorProvider.SetError(uxNameTextBox, Strings.ErrorMandatoryField);
            }

            // None keeps the dialog open; OK closes it. The OK button has no DialogResult of its
            // own, which would close the dialog before this handler runs under Mono.
            if (_errorProvider.ErrorsCount > 0)
            {
                this.DialogResult = DialogResult.None;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void uxCancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
