/*
 * Wraps a single button in a user control whose ShowDialog opens a picker chosen by BrowserType
 * and stores the outcome in the matching property. Folder and file pickers start from FolderName,
 * FileName, RootFolder, FileFilter and DefaultExt. On OK they write the chosen path back as a
 * folder ending in a backslash plus a bare file name. Disk, network computer and the three NT
 * kinds each overwrite only their own property on OK. The inner button's click is raised as this
 * control's Click, so the host handles Click, calls ShowDialog itself and reads the updated
 * properties when the result is OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;


namespace Privaro.WinForms
{
    /// <summary>  
    /// Bouton de sélection de fichier / dossier / disque / ordinateur  
    /// </summary>
    /// <example>  
    /// Nom        Appel                        Retour  
    /// GetUserDetailNT       GetUserDetailNT(0, "server", "UserName", "User Nom_Prenom") OK > 0?   
    /// GetUserNT        GetUserNT(0, "server", "UserName") OK > 0?  
    /// GetGroupNT       GetGroupNT(0, "server", "GroupName") OK > 0?  
    /// </example>

    [DefaultEvent("Click")]
    public partial class BrowseButton : UserControl
    {
        /// <summary>
        /// Each value selects a branch in ShowDialog. Unknown, or any value outside the listed
        /// ones, reaches the default branch, which returns DialogResult.None without opening
        /// anything.
        /// </summary>
        public enum BrowserTypeEnum
        {
            Unknown = -1,
            Folder = 0,
            File = 1,
            Disk = 2,
            Network = 3,
            NTAccount = 4,
            NTUser = 5,
            NTGroup = 6
        }

        /// <summary>
        /// Left at the enum's zero value until set, which is Folder and matches the DefaultValue
        /// attribute on BrowserType.
        /// </summary>
        private BrowserTypeEnum _browserType;
        private string _browserTitle;
        private string _browserDescription;
        /// <summary>
        /// Holds the result of the latest ShowDialog branch and is what that method returns. The
        /// exception path returns None instead and leaves this field at its previous value.
        /// </summary>
        private DialogResult _generalDialogResult;
        /// <summary>
        /// Shared by the Folder and File branches: Folder uses it as the starting selection and
        /// File as the initial directory. Both rewrite it on OK with a trailing backslash.
        /// </summary>
        private string _folderName;
        private string _fileName;
        private string _diskName;
        private string _networkComputer;
        private string _NTAccount;
        private string _NTUser;
        private string _NTGroup;
        /// <summary>
        /// Left at the enum's zero value until set, which is SpecialFolder.Desktop and matches the
        /// DefaultValue attribute on RootFolder.
        /// </summary>
        private Environment.SpecialFolder _rootFolder;
        /// <summary>
        /// Uses the OpenFileDialog format of label|pattern pairs joined by '|', as in the
        /// FileFilter summary. A null or empty value leaves the dialog's existing filter untouched.
        /// </summary>
        private string _fileFilter;
        private string _defaultExt;

        /// <summary>  
        /// Vérifie l'existence d'un compte NT  
        /// </summary>  
        /// <param name="hwnd">0</param>  
        /// <param name="server">Nom du serveur</param>  
        /// <param name="UserNT">Nom du compte NT</param>  
        /// <param name="nomDetail">Détail du compte NT</param>  
        /// <returns>Si userNT existe retourne une valeur > 0</returns>  

        [DllImport("usernt.dll")]
        private static extern int GetUserDetailNT(short hwnd,
                                                    StringBuilder server,
                                                    StringBuilder UserNT,
                                                    StringBuilder NomDetail);

        /// <summary>
        /// Vérifie l'existence d'un utilisateur NT
        /// </summary>
        /// <param name="hwnd">0</param>
        /// <param name="server">Nomle nom du serveur</param>
        /// <param name="UserNT">Le nom de l'utilisateur</param>
        /// <returns>Si userNT existe retourne une valeur > 0</returns>
        [DllImport("usernt.dll")]
        public static extern int GetUserNT(short hwnd,
                                              StringBuilder server,
                                              StringBuilder UserNT);

        /// <summary>
        /// Vérifie l'existence d'un groupe d'utilisateurs
        /// </summary>
        /// <param name="hwnd">0</param>
        /// <param name="server">Le nom du serveur</param>
        /// <param name="GroupNT">Le nom du groupe d'utilisateurs</param>
        /// <returns>Si GroupNT existe retourne une valeur > 0</returns>
        [DllImport("usernt.dll")]
        public static extern int GetGroupNT(short hwnd,
                                               StringBuilder server,
                                               StringBuilder GroupNT);

        /// <summary>
        /// Texte affiché dans le bouton
        /// </summary>
        [Category("Apparence")]
        [Description("Texte affiché dans le bouton")]
        [DefaultValue("...")]
        public string ButtonText
        {
            get
            {
                // No field backs this property: it reads the inner button's Text directly, so it
                // returns the text applied from resources in InitializeComponent until it is
                // changed.
                return uxBrowseButton.Text;
            }
            set
            {
                // Writes straight to the inner button, so the new text shows immediately.
                uxBrowseButton.Text = value;
            }
        }

        #region Parameters
        /// <summary>
        /// Type de browser à afficher
        /// </summary>
        [Category("Propriétés des browsers")]
        [DefaultValue(BrowserTypeEnum.Folder)]
        public BrowserTypeEnum BrowserType
        {
            get { return _browserType; }
            set { _browserType = value; }
        }

        /// <summary>
        /// Titre du Browser
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Titre de la fenêtre du browser")]
        [DefaultValue("")]
        public string BrowserTitle
        {
            get { return _browserTitle; }
            set { _browserTitle = value; }
        }

        /// <summary>
        /// Description du Browser
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Description de la fenêtre du browser")]
        [DefaultValue("")]
        public string BrowserDescription
        {
            get { return _browserDescription; }
            set { _browserDescription = value; }
        }

        /// <summary>
        /// Nom du dossier sélectionné 
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Nom de dossier (terminé par '\\')")]
        [DefaultValue("")]
        public string FolderName
        {
            get { return _folderName; }
            set { _folderName = value; }
        }

        /// <summary>
        /// Nom du fichier
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Nom de fichier")]
        [DefaultValue("")]
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Nom du disque sélectionné
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Nom de disque")]
        [DefaultValue("")]
        public string DiskName
        {
            get { return _diskName; }
            set { _diskName = value; }
        }

        /// <summary>
        /// Nom du répertoire ou de l'ordinateur sélectionné
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Nom de l'ordinateur")]
        [DefaultValue("")]
        public string NetworkComputer
        {
            get { return _networkComputer; }
            set { _networkComputer = value; }
        }

        /// <summary>
        /// Compte des utilisateurs
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Compte NT")]
        [DefaultValue("")]
        public string NTAccount
        {
            get { return _NTAccount; }
            set { _NTAccount = value; }
        }

        /// <summary>
        /// Nom de l'utilisateur
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Utilisateur NT")]
        [DefaultValue("")]
        public string NTUser
        {
            get { return _NTUser; }
            set { _NTUser = value; }
        }

        /// <summary>
        /// Nom du groupe des utilisateurs
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Groupe NT")]
        [DefaultValue("")]
        public string NTGroup
        {
            get { return _NTGroup; }
            set { _NTGroup = value; }
        }

        /// <summary>
        /// Répertoire système par défaut   (Desktop par défaut)
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Répertoire système par défaut")]
        [DefaultValue(Environment.SpecialFolder.Desktop)]
        public Environment.SpecialFolder RootFolder
        {
            get { return _rootFolder; }
            set { _rootFolder = value; }
        }

        /// <summary>
        ///  Filtre de extension de fichier (exemple : Fichier 2008|*.pdf|Tous les fichiers|*.*)
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Filtre de fichier")]
        [DefaultValue("")]
        public string FileFilter
        {
            get { return _fileFilter; }
            set { _fileFilter = value; }
        }

        /// <summary>
        ///   Extention par défaut (exemple : pdf)
        /// </summary>
        [Category("Propriétés des browsers")]
        [Description("Extension par défaut")]
        [DefaultValue("")]
        public string DefaultExt
        {
            get { return _defaultExt; }
            set { _defaultExt = value; }
        }

        #endregion Parameters

        /// <summary>
        /// InitializeComponent creates the button, both standard dialogs and the network browser
        /// once per control. ShowDialog reuses them on every call, so values it sets on them, such
        /// as a title or filter, carry over into later calls.
        /// </summary>
        public BrowseButton()
        {
            InitializeComponent();
        }

        /// <summary>  
        /// Affiche une fenêtre de sélection: Fichier, Dossier, Disque, Ordinateur  
        /// </summary>  
        /// <returns>OK / Cancel / Abort</returns>  
        public DialogResult ShowDialog()
        {
            try
            {
                switch (_browserType)
                {
                    case BrowserTypeEnum.Folder:
                        // BrowserTitle is not used in this branch; only the description, the root
                        // folder and the current FolderName reach the dialog.
                        uxFolderBrowserDialog.Description = _browserDescription;
                        uxFolderBrowserDialog.RootFolder = _rootFolder;
                        uxFolderBrowserDialog.SelectedPath = _folderName;
                        _generalDialogResult = uxFolderBrowserDialog.ShowDialog();
                        if (_generalDialogResult == DialogResult.OK)
                        {
                            _folderName = uxFolderBrowserDialog.SelectedPath;
                            // Appends the separator when missing: "C:\Data" becomes "C:\Data\",
                            // while a drive root such as "C:\" already ends with one and stays
                            // unchanged.
                            if (!_folderName.EndsWith(@"\")) { _folderName = string.Format(@"{0}\", _folderName); }
                        }
                        break;

                    case BrowserTypeEnum.File:
                        // Title, filter and default extension are applied only when non-empty, so
                        // a blank value keeps whatever the shared dialog already holds from the
                        // designer or an earlier call.
                        if (_browserTitle != null && _browserTitle != "") { uxOpenFileDialog.Title = _browserTitle; }
                        uxOpenFileDialog.InitialDirectory = _folderName;
                        uxOpenFileDialog.FileName = _fileName;
                        if (_fileFilter != null && _fileFilter != "") { uxOpenFileDialog.Filter = _fileFilter; }
                        if (_defaultExt != null && _defaultExt != "") { uxOpenFileDialog.DefaultExt = _defaultExt; }
                        _generalDialogResult = uxOpenFileDialog.ShowDialog();
                        if (_generalDialogResult == DialogResult.OK)
                        {
                            // Splits the chosen path: "C:\Docs\report.pdf" gives FolderName
                            // "C:\Docs\" once the backslash is appended, and FileName
                            // "report.pdf".
                            _folderName = Path.GetDirectoryName(uxOpenFileDialog.FileName);
                            if (!_folderName.EndsWith(@"\")) { _folderName = string.Format(@"{0}\", _folderName); }
                            _fileName = Path.GetFileName(uxOpenFileDialog.FileName);
                        }
                        break;

                    case BrowserTypeEnum.Disk:
                        // Builds a new drive list form on each call, passing the title and current
                        // disk as input. The selected drive is read before Dispose and replaces
                        // DiskName only on OK.
                        DrivesListForm drivesListForm = new DrivesListForm(_browserTitle, _diskName);
                        _generalDialogResult = drivesListForm.ShowDialog();
                        if (_generalDialogResult == DialogResult.OK)
                        {
                            _diskName = drivesListForm.GetSelectedDrive();
                        }
                        drivesListForm.Dispose();
                        break;

                    case BrowserTypeEnum.Network:
                        // Clears every option and then sets only the computer-browsing one on each
                        // call, so the dialog starts from the same configuration every time. A
                        // non-empty title becomes its description text.
                        uxNetworkCompExplorer.TurnAllOptionOff();
                        uxNetworkCompExplorer.SetOptionField(uxNetworkCompExplorer.BrowseForComputer, true);
                        if (_browserTitle != null && _browserTitle != "") { uxNetworkCompExplorer.DescriptionText = _browserTitle; }
                        _generalDialogResult = uxNetworkCompExplorer.ShowDialog();
                        if (_generalDialogResult == DialogResult.OK)
                        {
                            // NetworkComputer receives the display name of the selection; on any
                            // other result it keeps its previous value.
                            _networkComputer = uxNetworkCompExplorer.GetDisplayName();
                        }
                        break;

                    case BrowserTypeEnum.NTAccount:
                        // Variable qui récupère le nom du compte NT
                        StringBuilder stb_account = new StringBuilder(255, 255);

                        // Variable qui récupère le détail du compte NT
                        StringBuilder stb_detail = new StringBuilder(255, 255);

                        if (_NTAccount != null && _NTAccount != "")
                        {
                            stb_account.Append(_NTAccount);
                        }

                        // Passes hwnd 0 and a null server, which is marshaled as a null pointer.
                        // Any nonzero return counts as OK and zero as Cancel. On OK, NTAccount is
                        // replaced only if the buffer comes back non-empty.
                        _generalDialogResult = (GetUserDetailNT(0, null, stb_account, stb_detail) != 0) ? DialogResult.OK : DialogResult.Cancel;

                        if (_generalDialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            if (stb_account != null && stb_account.Length > 0) { _NTAccount = stb_account.ToString(); }
                        }
                        break;

                    case BrowserTypeEnum.NTUser:
                        // Variable qui récupère le nom de l'utilisateur NT
                        StringBuilder ntUser = new StringBuilder(255, 255);

                        if (_NTUser != null && _NTUser != "")
                        {
                            ntUser.Append(_NTUser);
                        }

                        // Follows the account branch with a single in/out buffer: a nonzero return
                        // means OK, and NTUser changes only when the buffer is non-empty after the
                        // call.
                        _generalDialogResult = (GetUserNT(0, null, ntUser) != 0) ? DialogResult.OK : DialogResult.Cancel;

                        if (_generalDialogResult == DialogResult.OK)
                        {
                            if (ntUser != null && ntUser.Length > 0) { _NTUser = ntUser.ToString(); }
                        }
                        break;

                    case BrowserTypeEnum.NTGroup:
                        // Variable qui récupère le nom du groupe NT
                        StringBuilder ntGroup = new StringBuilder(255, 255);

                        if (_NTGroup != null && _NTGroup != "")
                        {
                            ntGroup.Append(_NTGroup);
                        }

                        // Group variant of the same pattern: zero means Cancel and leaves NTGroup
                        // as it was, and a nonzero return with a non-empty buffer replaces it.
                        _generalDialogResult = (GetGroupNT(0, null, ntGroup) != 0) ? DialogResult.OK : DialogResult.Cancel;

                        if (_generalDialogResult == DialogResult.OK)
                        {
                            if (ntGroup != null && ntGroup.Length > 0) { _NTGroup = ntGroup.ToString(); }
                        }
                        break;

                    default:
                        _generalDialogResult = DialogResult.None;
                        break;
                }
                return _generalDialogResult;
            }
            catch (Exception caughtException)
            {
                // Any failure in a branch, including an over-long buffer append or a dialog error,
                // is shown to the user with the application's product name as the caption. It
                // returns None, which callers can tell apart from OK and Cancel.
                MessageBox.Show(caughtException.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return DialogResult.None;
            }
        }

        private void uxBrowseButton_Click(object sender, EventArgs e)
        {
            // Re-raises the inner click as this control's Click with the same arguments. Since
            // Click is the DefaultEvent, the host's handler attached to it is where ShowDialog
            // gets called.
            OnClick(e);
        }
    }
}
