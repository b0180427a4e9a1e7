/*
 * Extends the WinForms DataGridView with a context menu for new, cut, copy, paste, delete, select
 * all, refresh, clipboard copy and CSV, XML or HTML export. Menu items are built when a
 * ContextMenuStrip is assigned, using the hide flags as they stand at that moment, and their Click
 * handlers are the Default*ActionMethod members unless the Set*ActionMethod setters replace them.
 * The five _activate* flags are shared state: the indicator delegate recomputes them on enter,
 * mouse down, selection change and menu opening, the action methods read them, and the notify
 * delegate reports them to the host. Cut and copy fill a row buffer that paste replays at the end
 * of the grid. While the grid has focus, the parent form's accept and cancel buttons are set
 * aside, and they are put back on leave.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Privaro.WinForms.Properties;
using System.IO;
using System.Text;
using System.Resources;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Drawing;
using System.Collections.Generic;

namespace Privaro.WinForms
{
    /// <summary>
    /// Un DataGridView amélioré
    /// </summary>
    public class DataGridviewEx : DataGridView
    {
        /// <summary>
        /// Liste des lignes supprimées ou copiées
        /// </summary>
        private List<DataGridViewRow> _rowsToCopyList = new List<DataGridViewRow>();
        /// <summary>
        /// Sélectionner la dernière ligne après la suppression dans la grille
        /// </summary>
        private bool _selectAfterRemove = false;
        /// <summary>
        /// Titre pour l'export XML et HTML
        /// </summary>
        private string _title = "";

        /// <summary>
        /// Click handlers currently attached to the New, Cut, Copy, Paste and Delete menu items.
        /// Each Set*ActionMethod detaches the stored handler before storing its replacement, so
        /// exactly one handler stays attached per item.
        /// </summary>
        private EventHandler _executeNewActionMethod;
        private EventHandler _executeCutActionMethod;
        private EventHandler _executeCopyActionMethod;
        private EventHandler _executePasteActionMethod;
        private EventHandler _executeDeleteActionMethod;

        /// <summary>
        /// Enablement flags shared by the indicator delegate, the action methods, the notify
        /// delegate and the menu opening handler. Every shown call to the indicator delegate passes
        /// these fields by ref, so the delegate writes straight into them.
        /// </summary>
        private bool _activateNew;
        private bool _activateCut;
        private bool _activateCopy;
        private bool _activatePaste;
        private bool _activateDelete;

        /// <summary>
        /// The parent form's default buttons, saved in OnEnter and put back in OnLeave. The saved
        /// flag stops a second OnEnter from overwriting them before OnLeave runs, and
        /// _IHMParentForm remembers which form to restore.
        /// </summary>
        private Button _IHMDefaultCancelButton;
        private Button _IHMDefaultAcceptButton;
        private bool _IHMDefaultButtonsSaved;
        private Form _IHMParentForm;

        # region Constructeur :

        /// <summary>
        /// Initialisation
        /// </summary>
        public DataGridviewEx()
        {
            // Field initializers have already run by this point. The menu assignment after these
            // defaults therefore sees refresh and export hidden and copy items shown, so the
            // initial menu holds New, Cut, Copy, Paste, Delete and Select all.
            _setActionIndicatorsMethod = DefaultSetActionIndicatorsMethod;
            _notifyActionMethod = DefaultNotifyActionMethod;
            _executeNewActionMethod = DefaultNewActionMethod;
            _executeCutActionMethod = DefaultCutActionMethod;
            _executeCopyActionMethod = DefaultCopyActionMethod;
            _executePasteActionMethod = DefaultPasteActionMethod;
            _executeDeleteActionMethod = DefaultDeleteActionMethod;

            // on creé systématiquement un contextmenutrip
            this.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            // le tailler à la taille de police systéme windows
            this.ContextMenuStrip.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1))); 
        }
        # endregion

        # region Délégués

        /// <summary>
        /// Délgué pour changer le comportement des menus contextuels
        /// Certaines fonction de droit sont définies dans la classe appelante MCGridview 
        /// </summary>
        /// <param name="activateNew">New</param>
        /// <param name="activateCut">Cut</param>
        /// <param name="activateCopy">Copy</param>
        /// <param name="activatePaste">Paste</param>
        /// <param name="activateDelete">Delete</param>
        public delegate void SetActionIndicatorsHandler(ref bool activateNew, ref bool activateCut, ref bool activateCopy, ref bool activatePaste, ref bool activateDelete);
        /// <summary>
        /// Computes the five enablement flags. It can be replaced through
        /// SetActionIndicatorsMethod, for example so a host can apply its own rights rules.
        /// </summary>
        private SetActionIndicatorsHandler _setActionIndicatorsMethod;
        /// <summary>
        /// Default rule: New is always on, Cut, Copy and Delete need at least one selected real
        /// row, and Paste needs a non-empty buffer.
        /// </summary>
        public void DefaultSetActionIndicatorsMethod(ref bool activateNew, ref bool activateCut, ref bool activateCopy, ref bool activatePaste, ref bool activateDelete)
        {
            // When the menu or its copy items are hidden, the flags keep their previous values,
            // which are false unless something set them earlier.
            if (!_hideContextMenu && !_hideCopyItemsContextMenu)
            {
                _activateNew = true;
                // Rows.Count includes the new-row placeholder when the grid shows one. With two
                // data rows plus the placeholder, Count − 1 = 2, so cut is on if a real row is
                // selected. With only the placeholder, Count − 1 = 0 and cut stays off. A
                // selection made of just the placeholder also keeps it off.
                _activateCut = (this.Rows.Count - 1 != 0 && this.SelectedRows.Count > 0 && !(this.SelectedRows.Count == 1 && this.SelectedRows[0].IsNewRow));
                // activateCut is passed by ref to the same storage as _activateCut, so it already
                // holds the value assigned on the line above. Copy and delete then follow cut.
                _activateCopy = activateCut;
                // Paste depends only on the buffer, so rows cut or copied earlier stay pasteable
                // after the selection changes.
                _activatePaste = (_rowsToCopyList.Count > 0);
                _activateDelete = activateCut;
            }
        }

        /// <summary>
        /// Délgué pour changer le comportement LostFocus et GotFocus
        /// </summary>
        /// <param name="datagridview"></param>
        /// <param name="isControlActive"></param>
        /// <param name="activateNew"></param>
        /// <param name="activateCut"></param>
        /// <param name="activateCopy"></param>
        /// <param name="activatePaste"></param>
        /// <param name="activateDelete"></param>
        public delegate void NotifyActionHandler(Control datagridview, bool isControlActive, bool activateNew, bool activateCut, bool activateCopy, bool activatePaste, bool activateDelete);
        /// <summary>
        /// Reports the flags and the focus state to the host. By default it is a no-op, and
        /// SetNotifyActionMethod swaps it out.
        /// </summary>
        private NotifyActionHandler _notifyActionMethod;
        public void DefaultNotifyActionMethod(Control ctl, bool isControlActive, bool newAction, bool cutAction, bool copyAction, bool pasteAction, bool deleteAction) { }



        /// <summary>
        /// Starts an edit in the first column of the last row, which is the new-row placeholder
        /// when the grid allows adding rows. The edit begins with all text selected.
        /// </summary>
        public void DefaultNewActionMethod(object sender, EventArgs e)
        {
            if (_activateNew)
            {
                // EndEdit commits any edit in progress before the current cell moves.
                this.ClearSelection();
                this.EndEdit();
                this.CurrentCell = this.Rows[this.Rows.Count - 1].Cells[0];
                this.BeginEdit(true);
            }
        }

        /// <summary>
        /// Moves the selected real rows out of the grid and into the buffer, replacing whatever the
        /// buffer held before.
        /// </summary>
        public void DefaultCutActionMethod(object sender, EventArgs e)
        {
            if (_activateCut)
            {
                _rowsToCopyList.Clear();
                foreach (DataGridViewRow row in this.SelectedRows)
                {
                    if (!row.IsNewRow)
                    {
                        this.Rows.Remove(row);
                        // Each row is inserted at index 0, so the buffer ends up in the reverse of
                        // the iteration order. For example, iterating A, B, C gives a buffer of C,
                        // B, A, and paste appends them in that order. Removed rows keep their cell
                        // values, which paste later reads back.
                        _rowsToCopyList.Insert(0, row);
                    }
                }
            }
            // Flags are recomputed after the buffer changes, so Paste becomes enabled and the host
            // hears about it right away.
            _setActionIndicatorsMethod(ref _activateNew, ref _activateCut, ref _activateCopy, ref _activatePaste, ref _activateDelete);
            _notifyActionMethod(this, true, _activateNew, _activateCut, _activateCopy, _activatePaste, _activateDelete);

        }

        /// <summary>
        /// Unlike cut, this keeps references to rows still in the grid and takes no copy of their
        /// values. Paste therefore reads their values as they are at paste time, and a later delete
        /// of a source row does not empty the buffer.
        /// </summary>
        public void DefaultCopyActionMethod(object sender, EventArgs e)
        {
            if (_activateCopy)
            {
                _rowsToCopyList.Clear();
                foreach (DataGridViewRow row in this.SelectedRows)
                {
                    if (!row.IsNewRow)
                    {
                        _rowsToCopyList.Insert(0, row);
                    }
                }
            }
            _setActionIndicatorsMethod(ref _activateNew, ref _activateCut, ref _activateCopy, ref _activatePaste, ref _activateDelete);
            _notifyActionMethod(this, true, _activateNew, _activateCut, _activateCopy, _activatePaste, _activateDelete);
        }

        /// <summary>
        /// The buffer is not cleared, so the same rows can be pasted again. Flags are not
        /// recomputed here.
        /// </summary>
        public void DefaultPasteActionMethod(object sender, EventArgs e)
        {
            if (_activatePaste)
            {
                foreach (DataGridViewRow copiedRow in _rowsToCopyList)
                {
                    // Each buffered row adds a new row at the end, and values are copied cell by
                    // cell by position (a cut row's cells report ColumnIndex -1 under Mono). The
                    // source row must come from a grid with a matching column layout, or the
                    // position can fall outside the new row.
                    // The new row belongs to the grid, so it is not disposed here.
                    DataGridViewRow row = this.Rows[this.Rows.Add()];
                    {
                        foreach (DataGridViewCell cell in copiedRow.Cells)
                        {
                            // IndexOf gives the cell's position in its own row. That position is
                            // then used as the index into the new row's cells.
                            row.Cells[copiedRow.Cells.IndexOf(cell)].Value = cell.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected real rows without touching the buffer. Rows cut earlier stay
        /// pasteable after a delete.
        /// </summary>
        public void DefaultDeleteActionMethod(object sender, EventArgs e)
        {
            if (_activateDelete)
            {
                foreach (DataGridViewRow row in this.SelectedRows)
                {
                    if (!row.IsNewRow)
                    {
                        this.Rows.Remove(row);
                    }
                }
            }
        }

        /// <summary>
        /// Clears first, then selects every cell, as the grid's selection mode allows.
        /// </summary>
        public void DefaultSelectAllActionMethod(object sender, EventArgs e)
        {
            this.ClearSelection();
            this.SelectAll();
        }

        /// <summary>
        /// The replacement is used by every later flag refresh, including the one in the menu
        /// opening handler that enables the items.
        /// </summary>
        public void SetActionIndicatorsMethod(SetActionIndicatorsHandler method)
        {
            _setActionIndicatorsMethod = method;
        }

        public void SetNotifyActionMethod(NotifyActionHandler method)
        {
            _notifyActionMethod = method;
        }

        /// <summary>
        /// On the first call, -= removes the item's original handler. That works because the stored
        /// delegate targets the same method on the same instance as the one built for the menu
        /// item. The New item must exist, which is the case only if copy items were shown when the
        /// menu was built.
        /// </summary>
        public void SetNewActionMethod(EventHandler method)
        {
            this.ContextMenuStrip.Items[KeyMenu.New].Click -= _executeNewActionMethod;
            this.ContextMenuStrip.Items[KeyMenu.New].Click += method;
            _executeNewActionMethod = method;
        }

        /// <summary>
        /// Same swap as for New, applied to the Cut item.
        /// </summary>
        public void SetCutActionMethod(EventHandler method)
        {
            this.ContextMenuStrip.Items[KeyMenu.Cut].Click -= _executeCutActionMethod;
            this.ContextMenuStrip.Items[KeyMenu.Cut].Click += method;
            _executeCutActionMethod = method;
        }

        /// <summary>
        /// Same swap as for New, applied to the Copy item.
        /// </summary>
        public void SetCopyActionMethod(EventHandler method)
        {
            this.ContextMenuStrip.Items[KeyMenu.Copy].Click -= _executeCopyActionMethod;
            this.ContextMenuStrip.Items[KeyMenu.Copy].Click += method;
            _executeCopyActionMethod = method;
        }

        /// <summary>
        /// Same swap as for New, applied to the Paste item.
        /// </summary>
        public void SetPasteActionMethod(EventHandler method)
        {
            this.ContextMenuStrip.Items[KeyMenu.Paste].Click -= _executePasteActionMethod;
            this.ContextMenuStrip.Items[KeyMenu.Paste].Click += method;
            _executePasteActionMethod = method;
        }

        /// <summary>
        /// Same swap as for New, applied to the Delete item.
        /// </summary>
        public void SetDeleteActionMethod(EventHandler method)
        {
            this.ContextMenuStrip.Items[KeyMenu.Delete].Click -= _executeDeleteActionMethod;
            this.ContextMenuStrip.Items[KeyMenu.Delete].Click += method;
            _executeDeleteActionMethod = method;
        }
        # endregion


        #region Etat de la datagridview
        /// <summary>
        /// Returns the live buffer list itself, so changes a caller makes are seen by paste and by
        /// the Paste enablement rule.
        /// </summary>
        [Browsable(false)]
        public List<DataGridViewRow> RowsToCopyList
        {
            get { return _rowsToCopyList; }
        }


        /// <summary>
        /// Supprimer les textes d'erreur
        /// </summary>
        public void ClearAllErrorText()
        {
            // Visits every cell of every row, including the new-row placeholder when present.
            foreach (DataGridViewRow r in this.Rows)
            {
                foreach (DataGridViewCell c in r.Cells)
                {
                    c.ErrorText = System.String.Empty;
                }
            }
        }

        /// <summary>
        /// Raised by the Refresh menu item with null event data. Whoever subscribes decides what
        /// refreshing means.
        /// </summary>
        public event EventHandler RefreshAsked;

        /// <summary>
        /// Titre sur xml et html
        /// </summary>
        public string Title
        {
            // The export menu handlers pass this value as the XML title. The HTML handler passes
            // it through the XML it builds.
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// While true, the getter hands back a fresh empty strip on every call, so nothing is shown
        /// as a context menu.
        /// </summary>
        private bool _hideContextMenu = false;
        /// <summary>
        /// Cache le menu contextuel (et les eventuels sous-menu Copier et Exporter)
        /// </summary>
        [Browsable(true)]
        public bool HideContextMenu
        {
            get { return _hideContextMenu; }
            set
            {
                _hideContextMenu = value;

                // Setting true assigns a new strip, which runs the building setter. Those items go
                // through the getter, which now returns throwaway strips, so they are not kept.
                // Setting false keeps the current strip.
                if (value)
                {
                    this.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
                }
                this.ContextMenuStrip.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1))); 
            }
        }

        /// <summary>
        /// Read when a strip is assigned, to decide whether the copy and paste group is built. It
        /// is also read by the default indicator rule on every refresh.
        /// </summary>
        private bool _hideCopyItemsContextMenu = false;
        /// <summary>
        /// Cache les options du menu contextuel pour copier - coller
        /// </summary>
        [Browsable(true)]
        public bool HideCopyItemsContextMenu
        {
            get { return _hideCopyItemsContextMenu; }
            set { _hideCopyItemsContextMenu = value; }
        }

        /// <summary>
        /// Read only when a strip is assigned. Changing it after construction alters the menu only
        /// once a new strip is assigned.
        /// </summary>
        private bool _hideExportItemsContextMenu = true;
        /// <summary>
        /// Cache les options du menu contextuel pour exporter les données.
        /// </summary>
        [Browsable(true)]
        public bool HideExportItemsContextMenu
        {
            get { return _hideExportItemsContextMenu; }
            set { _hideExportItemsContextMenu = value; }
        }

        /// <summary>
        /// Read only when a strip is assigned. The Refresh item is added only if this is false at
        /// that moment.
        /// </summary>
        private bool _hideRefreshItemsContextMenu = true;
        /// <summary>
        /// Cache les options du menu contextuel pour rafraichir les données.
        /// </summary>
        [Browsable(true)]
        public bool HideRefreshItemsContextMenu
        {
            get { return _hideRefreshItemsContextMenu; }
            set { _hideRefreshItemsContextMenu = value; }
        }

        /// <summary>
        /// Teste des booléens des menus utilisés
        /// </summary>
        public struct KeyMenu
        {
            /// <summary>
            /// Names given to the menu items. The Set*ActionMethod setters, the opening handler and
            /// the shortcut switching look items up by these names.
            /// </summary>
            public const string ClipboardCopy = "ClipboardCopy";
            public const string CSVExport = "CSVExport";
            public const string XMLExport = "XMLExport";
            public const string HTMLExport = "HTMLExport";
            public const string Export = "Export";
            public const string New = "New";
            public const string Cut = "Cut";
            public const string Copy = "Copy";
            public const string Paste = "Paste";
            public const string Delete = "Delete";
            public const string SelectAll = "SelectAll";
        }

        public struct ShortcutKeyMenu
        {
            /// <summary>
            /// New and Select all get their shortcuts when the items are built. Cut, Copy and Paste
            /// get theirs in OnSelectionChanged, only while rows are selected.
            /// </summary>
            public const Keys New = Keys.N | Keys.Control;
            public const Keys Cut = Keys.X | Keys.Control;
            public const Keys Copy = Keys.C | Keys.Control;
            public const Keys Paste = Keys.V | Keys.Control;
            public const Keys Delete = Keys.Delete;
            public const Keys SelectAll = Keys.A | Keys.Control;
        }

        #endregion

        [Browsable(true)]
        [Category("Behavior")]
        [Description("Menu contextuel à afficher dans la partie liste")]
        public new System.Windows.Forms.ContextMenuStrip ContextMenuStrip
        {
            set
            {
                // Assigning the strip that is already set does nothing, so the items and the
                // Opening handler are not added twice.
                if (base.ContextMenuStrip != value)
                {
                    base.ContextMenuStrip = value;
                    base.ContextMenuStrip.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1))); 

                    // Groups are added in a fixed order: refresh, then export, then copy and
                    // paste. A separator goes before a group only if items are already present.
                    if (!this._hideRefreshItemsContextMenu)
                    {
                        // si il y a deja des options qui le précede on ajoute un separateur
                        if (this.ContextMenuStrip.Items.Count > 0)
                        {
                            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                        }

                        // Only the refresh item is left without a Name, so lookups by KeyMenu
                        // never find it.
                        ToolStripMenuItem refreshMenuItem = new ToolStripMenuItem(Strings.strRefresh,
                                                                        Resources.refresh,
                                                                        new EventHandler(this.uxRefreshMenuItem_Click));
                        this.ContextMenuStrip.Items.Add(refreshMenuItem);
                    }

                    if (!this._hideExportItemsContextMenu)
                    {
                        // si il y a deja des options qui le précede on ajoute un separateur
                        if (this.ContextMenuStrip.Items.Count > 0)
                        {
                            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                        }

                        // The export entries sit in an Export submenu. Because the shortcut
                        // lookups search only top-level items, the submenu entries are never
                        // matched there.
                        ToolStripMenuItem cCopyItem = new ToolStripMenuItem(Strings.strClipboardCopy, Resources.Copy, new EventHandler(this.uxCopyToClipboardMenuItem_Click));
                        cCopyItem.Name = KeyMenu.ClipboardCopy;
                        this.ContextMenuStrip.Items.Add(cCopyItem);

                        ToolStripMenuItem cExportMenuItem = new ToolStripMenuItem(Strings.strExport);
                        cExportMenuItem.Name = KeyMenu.Export;

                        ToolStripMenuItem cCSVMenuItem = new ToolStripMenuItem(Strings.strExportCSV, Resources.ExportToCSV, new EventHandler(this.uxCSVExportMenuItem_Click));
                        cCSVMenuItem.Name = KeyMenu.CSVExport;
                        cExportMenuItem.DropDownItems.Add(cCSVMenuItem);

                        ToolStripMenuItem cXMLMenuItem = new ToolStripMenuItem(Strings.strExportXML, Resources.ExportToXML, new EventHandler(this.uxXMLExportMenuItem_Click));
                        cXMLMenuItem.Name = KeyMenu.XMLExport;
                        cExportMenuItem.DropDownItems.Add(cXMLMenuItem);

                        ToolStripMenuItem cHTMLMenuItem = new ToolStripMenuItem(Strings.strExportHTML, Resources.ExportToHTML, new EventHandler(this.uxHTMLExportMenuItem_Click));
                        cHTMLMenuItem.Name = KeyMenu.HTMLExport;
                        cExportMenuItem.DropDownItems.Add(cHTMLMenuItem);

                        this.ContextMenuStrip.Items.Add(cExportMenuItem);
                    }

                    // The Opening handler is attached only together with the items it enables. It
                    // indexes them by name, so it needs them to exist on this same strip.
                    if (!this._hideCopyItemsContextMenu)
                    {
                        this.ContextMenuStrip.Opening += new CancelEventHandler(this.uxContextMenuStrip_Opening);

                        // si il y a deja des options qui le précede on ajoute un separateur
                        if (this.ContextMenuStrip.Items.Count > 0)
                        {
                            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                        }

                        // Each item starts with the default action method as its Click handler.
                        // The Set*ActionMethod setters detach this handler later.
                        ToolStripMenuItem cNew = new ToolStripMenuItem(Properties.Resources.NewMenu, Resources.New, new EventHandler(DefaultNewActionMethod));
                        cNew.Name = KeyMenu.New;
                        cNew.ShowShortcutKeys = true;
                        cNew.ShortcutKeys = ShortcutKeyMenu.New;

                        this.ContextMenuStrip.Items.Add(cNew);
                        this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                        ToolStripMenuItem cCut = new ToolStripMenuItem(Properties.Resources.CutMenu, Resources.Cut, new EventHandler(DefaultCutActionMethod));
                        cCut.Name = KeyMenu.Cut;
                        cCut.ShowShortcutKeys = true;
                        this.ContextMenuStrip.Items.Add(cCut);
                        ToolStripMenuItem cCopy = new ToolStripMenuItem(Properties.Resources.CopyMenu, Resources.Copy, new EventHandler(DefaultCopyActionMethod));

                        cCopy.Name = KeyMenu.Copy;
                        cCopy.ShowShortcutKeys = true;
                        this.ContextMenuStrip.Items.Add(cCopy);

                        ToolStripMenuItem cPaste = new ToolStripMenuItem(Properties.Resources.PasteMenu, Resources.Paste, new EventHandler(DefaultPasteActionMethod));
                        cPaste.Name = KeyMenu.Paste;
                        cPaste.ShowShortcutKeys = true;
                        this.ContextMenuStrip.Items.Add(cPaste);

                        ToolStripMenuItem cDelete = new ToolStripMenuItem(Properties.Resources.DeleteMenu, Resources.Delete, new EventHandler(DefaultDeleteActionMethod));
                        cDelete.Name = KeyMenu.Delete;
                        cDelete.ShowShortcutKeys = true;
                        // The Delete item has no ShortcutKeys, only display text taken from
                        // resources.
                        cDelete.ShortcutKeyDisplayString = Properties.Resources.DeleteShortcutMenu;
                        this.ContextMenuStrip.Items.Add(cDelete);

                        this.ContextMenuStrip.Items.Add(new ToolStripSeparator());

                        ToolStripMenuItem cSelectAll = new ToolStripMenuItem(Properties.Resources.SelectAllMenu, null, new EventHandler(DefaultSelectAllActionMethod));
                        cSelectAll.Name = KeyMenu.SelectAll;
                        cSelectAll.ShowShortcutKeys = true;
                        cSelectAll.ShortcutKeys = ShortcutKeyMenu.SelectAll;
                        this.ContextMenuStrip.Items.Add(cSelectAll);

                    }
                }
            }
            // The Font is replaced with a new object on every read, including reads made inside
            // the setter.
            get
            {
                ContextMenuStrip cms = null;
                if (this._hideContextMenu)
                {
                    // toujours construire un contextmenu meme vide si le menu est cache
                    // ainsi l'appel ContextMenu.Items.Add(submenuitem) fonctionne toujours bien que le menu soit affiché ou non
                    cms = new System.Windows.Forms.ContextMenuStrip();    
                }
                else
                {
                    cms = base.ContextMenuStrip;
                }

                cms.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1))); 
                return cms;
            }
        }

        /// <summary>
        /// Changer l'entête d'une colonne
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <param name="tooltip"></param>
        /// <param name="image"></param>
        /// <param name="width"></param>
        /// <param name="resizable"></param>
        public void ChangeColumnHeader(int columnIndex, string tooltip, System.Drawing.Image image, int width, DataGridViewTriState resizable)
        {
            // The header cell is kept by the column, so it is not disposed here.
            DGVColumnHeader headerCell = new DGVColumnHeader(image);
            {
                
                // mettre le texte de l'entete à vide
                headerCell.Value = "";

                headerCell.ToolTipText = tooltip;
                // Assigning a new HeaderCell replaces the column's previous header cell. The width
                // and resize mode that follow apply to the whole column.
                this.Columns[columnIndex].HeaderCell = headerCell;
                this.Columns[columnIndex].Width = width;
                this.Columns[columnIndex].Resizable = resizable;

            }
        }

        # region gestion Export/Copie CSV/XML

        /// <summary>
        /// Does nothing when no handler is subscribed to RefreshAsked.
        /// </summary>
        public void uxRefreshMenuItem_Click(Object sender, EventArgs e)
        {
            if (RefreshAsked != null)
            {
                RefreshAsked(this, null);
            }
        }

        /// <summary>
        /// COpier dans le presse papier
        /// </summary>
        /// <param name="selectedLinesOnly">Copier juste les lignes selectionnées</param>
        /// <param name="visibleColumnsOnly">Copier uniquement les colonnes visbles</param>
        /// <param name="useTagRowAsVisible">Copier uniquement les lignes visibles ayant Tag = True </param>
        public void CopyToClipboard(bool selectedLinesOnly, bool visibleColumnsOnly, bool useTagRowAsVisible)
        {
            // Clipboard errors are swallowed. A failure after Clear leaves the clipboard empty and
            // reports nothing.
            try
            {
                Clipboard.Clear();
                // The output is tab-separated with CRLF line ends, a form that spreadsheet
                // programs accept as pasted cells.
                string s = this.CopyToString("\t", "\r\n", selectedLinesOnly, visibleColumnsOnly, useTagRowAsVisible);
                Clipboard.SetData(DataFormats.UnicodeText, s);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Exporter au format CSV
        /// </summary>
        /// <param name="saveFileName">nom de fichier</param>
        /// <param name="selectedLinesOnly">lignes selectionnées uniquement</param> 
        /// <param name="visibleColumnsOnly">colonnes visbiles uniquement</param> 
        /// <param name="useTagRowAsVisible">Copier uniquement les lignes visibles ayant Tag = True </param>
        public void ExportToCSV(string saveFileName, bool selectedLinesOnly, bool visibleColumnsOnly, bool useTagRowAsVisible)
        {
            // The file is written in Windows code page 1252 and overwrites any existing file. The
            // separator is ";" and fields are not quoted, so a value that holds ";" or a line
            // break shifts the columns of that row.
            using (StreamWriter writer = new StreamWriter(saveFileName, false, System.Text.Encoding.GetEncoding(1252)))
            {
                // Only columns whose cell type is named DataGridViewTextBoxCell or
                // DataGridViewLinkCell are exported. With visibleColumnsOnly set, a column also
                // needs a Width above zero, so the test is on Width and not on Visible.
                string newLine = "\r\n";
                string sep = ";";
                string s = "";
                for (int c = 0; c < this.Columns.Count; c++)
                {
                    if (this.Columns[c].CellType.Name == "DataGridViewTextBoxCell" || this.Columns[c].CellType.Name == "DataGridViewLinkCell")
                    {
                        if (!visibleColumnsOnly || (visibleColumnsOnly && this.Columns[c].Width > 0))
                        {
                            if (s.Length == 0)
                            {
                                s = this.Columns[c].HeaderText;
                            }
                            else
                            {
                                s = string.Format("{0}{1}{2}", s, sep, this.Columns[c].HeaderText);
                            }
                        }
                    }
                }

                // The header line is written even when no row passes the filters.
                s = string.Format("{0}{1}", s, newLine);

                writer.Write(s);
                // A row is kept unless selectedLinesOnly rejects it or useTagRowAsVisible is set
                // and its Tag is the boolean false. For example, a Tag of null or of "x" keeps the
                // row, while false drops it.
                for (int r = 0; r < this.Rows.Count; r++)
                {
                    // on teste la variable tag pour savoir si la ligne est visible (cf gestion des colones fixes et filtre stock & client)
                    if ((!selectedLinesOnly || this.Rows[r].Selected) && (!useTagRowAsVisible || this.Rows[r].Tag == null || this.Rows[r].Tag.GetType() != typeof(bool) || !this.Rows[r].Tag.Equals(false)))
                    {
                        String str = "";
                        for (int cCol = 0; cCol < this.Columns.Count; cCol++)
                        {
                            if (this.Columns[cCol].CellType.Name == "DataGridViewTextBoxCell" || this.Columns[cCol].CellType.Name == "DataGridViewLinkCell")
                            {
                                if (!visibleColumnsOnly || (visibleColumnsOnly && this.Columns[cCol].Width > 0))
                                {
                                    if (str.Length > 0)
                                    {
                                        str = string.Format("{0}{1}", str, sep);
                                    }

                                    // The value is used first, but a Bitmap's ToString gives its
                                    // type name, so image values fall through to the tooltip text
                                    // and then to the Tag. When all three are missing, nothing is
                                    // appended for that cell.
                                    if (this.Rows[r].Cells[cCol].Value != null && this.Rows[r].Cells[cCol].Value.ToString() != "System.Drawing.Bitmap")     // copier la valeur
                                    {
                                        str = string.Format("{0}{1}", str, this.Rows[r].Cells[cCol].Value.ToString());
                                    }
                                    else if (this.Rows[r].Cells[cCol].ToolTipText != null && this.Rows[r].Cells[cCol].ToolTipText.Length > 0)     // copier le texte du tooltip si l'on a pas copié la value
                                    {
                                        str = string.Format("{0}{1}", str, this.Rows[r].Cells[cCol].ToolTipText);
                                    }
                                    else if (this.Rows[r].Cells[cCol].Tag != null)  // copier le tag si l'on a pas copié la value
                                    {
                                        str = string.Format("{0}{1}", str, this.Rows[r].Cells[cCol].Tag.ToString());
                                    }
                                }
                            }
                        }
                        // Each row is written as soon as it is built, so the whole file is never
                        // held in memory.
                        s = string.Format("{0}{1}", str, newLine);

                        writer.Write(s);
                    }
                }
            }
        }

        /// <summary>
        /// Export au format XML
        /// </summary>
        /// <param name="saveFileName">nom de fichier</param>
        /// <param name="selectedLinesOnly">lignes selectionnées uniquement</param> 
        /// <param name="visibleColumnsOnly">colonnes visbiles uniquement</param> 
        /// <param name="useTagRowAsVisible">Copier uniquement les lignes visibles ayant Tag = True </param>
        public void ExportToXML(string saveFileName, string title, bool selectedLinesOnly, bool visibleColumnsOnly, bool useTagRowAsVisible)
        {
            // Layout: a GridviewElement root holding a Title with one item, a Header with one item
            // per kept column, then one Row element per kept row.
            XmlDocument xmlPacket = new XmlDocument();
            xmlPacket.AppendChild(xmlPacket.CreateXmlDeclaration("1.0", System.Text.Encoding.UTF8.HeaderName, "yes"));
            xmlPacket.AppendChild(xmlPacket.CreateElement("GridviewElement"));


            //titre
            XmlElement xmlTitle = xmlPacket.CreateElement("Title");
            xmlPacket.DocumentElement.AppendChild(xmlTitle);
            XmlElement xmlTf = xmlPacket.CreateElement("item");
            xmlTf.InnerText = title;
            xmlTitle.AppendChild(xmlTf);

            //entête
            XmlElement xmlHeader = xmlPacket.CreateElement("Header");
            xmlPacket.DocumentElement.AppendChild(xmlHeader);
            // Columns are chosen by the same cell type and Width rules as the CSV export.
            for (int c = 0; c < this.Columns.Count; c++)
            {
                if (this.Columns[c].CellType.Name == "DataGridViewTextBoxCell" || this.Columns[c].CellType.Name == "DataGridViewLinkCell")
                {
                    if (!visibleColumnsOnly || (visibleColumnsOnly && this.Columns[c].Width > 0))
                    {
                        xmlTf = xmlPacket.CreateElement("item");
                        xmlTf.InnerText = this.Columns[c].HeaderText;
                        xmlHeader.AppendChild(xmlTf);
                    }
                }
            }

            //donnnées
            for (int r = 0; r < this.Rows.Count; r++)
            {
                // on teste la variable tag pour savoir si la ligne est visible (cf gestion des colones fixes et filtre stock & client)
                if ((!selectedLinesOnly || this.Rows[r].Selected) && (!useTagRowAsVisible || this.Rows[r].Tag == null || this.Rows[r].Tag.GetType() != typeof(bool) || !this.Rows[r].Tag.Equals(false)))
                {
                    XmlElement xmlLine = xmlPacket.CreateElement("Row");
                    xmlPacket.DocumentElement.AppendChild(xmlLine);
                    for (int cCol = 0; cCol < this.Columns.Count; cCol++)
                    {
                        if (this.Columns[cCol].CellType.Name == "DataGridViewTextBoxCell" || this.Columns[cCol].CellType.Name == "DataGridViewLinkCell")
                        {
                            if (!visibleColumnsOnly || (visibleColumnsOnly && this.Columns[cCol].Width > 0))
                            {
                                // An item is appended for every kept column even when it stays
                                // empty, so item positions within a Row line up with the Header
                                // items.
                                xmlTf = xmlPacket.CreateElement("item");
                                // Value comes first, then tooltip text, then Tag, with Bitmap
                                // values skipped, as in the CSV export.
                                if (this.Rows[r].Cells[cCol].Value != null && this.Rows[r].Cells[cCol].Value.ToString() != "System.Drawing.Bitmap")     // copier la valeur
                                {
                                    xmlTf.InnerText = this.Rows[r].Cells[cCol].Value.ToString();
                                }
                                else if (this.Rows[r].Cells[cCol].ToolTipText != null && this.Rows[r].Cells[cCol].ToolTipText.Length > 0)     // copier le texte du tooltip si l'on a pas copié la value
                                {
                                    xmlTf.InnerText = this.Rows[r].Cells[cCol].ToolTipText;
                                }
                                else if (this.Rows[r].Cells[cCol].Tag != null)  // copier le tag si l'on a pas copié la value
                                {
                                    xmlTf.InnerText = this.Rows[r].Cells[cCol].Tag.ToString();
                                }
                                xmlLine.AppendChild(xmlTf);
                            }
                        }
                    }
                }
            }

            // Save writes the document with the declaration created above and overwrites any
            // existing file.
            xmlPacket.Save(saveFileName);
        }

        /// <summary>
        /// Export au format HTML
        /// </summary>
        /// <param name="saveFileName">nom de fichier</param>
        /// <param name="selectedLinesOnly">lignes selectionnées uniquement</param> 
        /// <param name="visibleColumnsOnly">colonnes visbiles uniquement</param> 
        /// <param name="useTagRowAsVisible">Copier uniquement les lignes visibles ayant Tag = True </param>
        public void ExportToHTML(string saveFileName, string title, bool selectedLinesOnly, bool visibleColumnsOnly, bool useTagRowAsVisible)
        {
            // The XML goes next to the target under the target name plus ".xml". For example,
            // report.html uses report.html.xml, and a file already at that path is overwritten.
            ExportToXML(string.Format("{0}.xml", saveFileName), title, selectedLinesOnly, visibleColumnsOnly, useTagRowAsVisible);

            XPathDocument doc = new XPathDocument(string.Format("{0}.xml", saveFileName));

            XslCompiledTransform xslt = new XslCompiledTransform();
            // The stylesheet is loaded from MCGridview.xsl in the application's startup folder.
            // Loading throws if that file is absent.
            xslt.Load(string.Format("{0}\\MCGridview.xsl", Application.StartupPath));


            using (XmlTextWriter xw = new XmlTextWriter(saveFileName, System.Text.Encoding.UTF8))
            {
                // The stylesheet's output goes into the target file, written as UTF-8.
                xslt.Transform(doc, null, xw);
                xw.Flush();
                xw.Close();
            }

            //suppression du xml temporaire
            File.Delete(string.Format("{0}.xml", saveFileName));
        }


        /// <summary>
        /// Builds the same text as the CSV export but with caller-chosen separators, and it is used
        /// for the clipboard. On an exception it shows the message and returns what was built so
        /// far.
        /// </summary>
        private string CopyToString(string separator, string newLine, bool selectedLinesOnly, bool visibleColumnsOnly, bool useTagRowAsVisible)
        {
            string s = "";
            try
            {
                for (int c = 0; c < this.Columns.Count; c++)
                {
                    if (this.Columns[c].CellType.Name == "DataGridViewTextBoxCell" || this.Columns[c].CellType.Name == "DataGridViewLinkCell")
                    {
                        if (!visibleColumnsOnly || (visibleColumnsOnly && this.Columns[c].Width > 0))
                        {
                            if (s.Length == 0)
                            {
                                s = this.Columns[c].HeaderText;
                            }
                            else
                            {
                                s = string.Format("{0}{1}{2}", s, separator, this.Columns[c].HeaderText);
                            }
                        }
                    }
                }

                // The header line ends with newLine even when no rows follow.
                s = string.Format("{0}{1}", s, newLine);

                for (int r = 0; r < this.Rows.Count; r++)
                {
                    // on teste la variable tag pour savoir si la ligne est visible (cf gestion des colones fixes et filtre stock & client)
                    if ((!selectedLinesOnly || this.Rows[r].Selected) && (!useTagRowAsVisible || this.Rows[r].Tag == null || this.Rows[r].Tag.GetType() != typeof(bool) || !this.Rows[r].Tag.Equals(false)))
                    {
                        String str = "";
                        for (int c = 0; c < this.Columns.Count; c++)
                        {
                            if (this.Columns[c].CellType.Name == "DataGridViewTextBoxCell" || this.Columns[c].CellType.Name == "DataGridViewLinkCell")
                            {
                                if (!visibleColumnsOnly || (visibleColumnsOnly && this.Columns[c].Width > 0))
                                {
                                    if (str.Length > 0)
                                    {
                                        str = string.Format("{0}{1}", str, separator);
                                    }

                                    if (this.Rows[r].Cells[c].Value != null && this.Rows[r].Cells[c].Value.ToString() != "System.Drawing.Bitmap")     // copier la valeur
                                    {
                                        str = string.Format("{0}{1}", str, this.Rows[r].Cells[c].Value.ToString());
                                    }
                                    else if (this.Rows[r].Cells[c].ToolTipText != null && this.Rows[r].Cells[c].ToolTipText.Length > 0)     // copier le texte du tooltip si l'on a pas copié la value
                                    {
                                        str = string.Format("{0}{1}", str, this.Rows[r].Cells[c].ToolTipText);
                                    }
                                    else if (this.Rows[r].Cells[c].Tag != null)     // copier le tag si l'on a pas copié la value
                                    {
                                        str = string.Format("{0}{1}", str, this.Rows[r].Cells[c].Tag.ToString());
                                    }
                                }
                            }
                        }

                        // Rows are appended to the running string one by one.
                        s = string.Format("{0}{1}{2}", s, str, newLine);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return s;
        }

        /// <summary>
        /// Copies all rows, keeps only columns with a Width above zero, and drops rows whose Tag is
        /// false. The cursor is switched to a wait cursor and then restored.
        /// </summary>
        public void uxCopyToClipboardMenuItem_Click(object sender, EventArgs e)
        {
            Cursor c = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            this.CopyToClipboard(false, true, true);
            this.Cursor = c;
        }

        /// <summary>
        /// Asks for a .csv path and exports with the same row and column rules as the clipboard
        /// copy.
        /// </summary>
        public void uxCSVExportMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog browse = new SaveFileDialog();
            browse.Filter = "(*.csv)|*.csv";
            if (browse.ShowDialog() == DialogResult.OK)
            {
                Cursor c = this.Cursor;
                this.Cursor = Cursors.WaitCursor;
                this.ExportToCSV(browse.FileName, false, true, true);
                this.Cursor = c;
            }
        }

        /// <summary>
        /// Asks for a .xml path and passes Title as the document title.
        /// </summary>
        public void uxXMLExportMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog browse = new SaveFileDialog();
            browse.Filter = "(*.xml)|*.xml";
            if (browse.ShowDialog() == DialogResult.OK)
            {
                Cursor c = this.Cursor;
                this.Cursor = Cursors.WaitCursor;
                this.ExportToXML(browse.FileName, this._title, false, true, true);
                this.Cursor = c;
            }
        }

        public void uxHTMLExportMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog browse = new SaveFileDialog();
            browse.Filter = "(*.html)|*.html";
            if (browse.ShowDialog() == DialogResult.OK)
            {
                Cursor c = this.Cursor;
                this.Cursor = Cursors.WaitCursor;
                // Unlike the other menu exports, useTagRowAsVisible is false here, so rows whose
                // Tag is false are included in the HTML.
                this.ExportToHTML(browse.FileName, this._title, false, true, false);
                this.Cursor = c;
            }
        }
        #endregion


        #region IHM

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Flags are refreshed and reported as active as soon as the grid gains focus, so the
            // host's commands match the current selection.
            _setActionIndicatorsMethod(ref _activateNew, ref _activateCut, ref _activateCopy, ref _activatePaste, ref _activateDelete);
            _notifyActionMethod(this, true, _activateNew, _activateCut, _activateCopy, _activatePaste, _activateDelete);

            // Null when the grid has no UserControl among its ancestors. In that case the default
            // buttons are neither saved nor cleared.
            _IHMParentForm = GetParentForm();

            // sauvegarde et invalidation des boutons par défaut pour le refresh sur le focus_lost
            if (_IHMParentForm != null && !_IHMDefaultButtonsSaved)
            {
                // The form's default buttons are saved and then cleared while the grid has focus.
                // This lets Enter and Escape reach the grid instead of triggering the form's
                // accept or cancel button. The cast assumes both are Button instances or null.
                // They are saved once until OnLeave: Mono raises Enter again around a cell edit,
                // when they are already cleared.
                _IHMDefaultCancelButton = (Button)(_IHMParentForm.CancelButton);
                // Both properties are cleared only after their values are saved.
                _IHMDefaultAcceptButton = (Button)(_IHMParentForm.AcceptButton);
                _IHMParentForm.CancelButton = null;
                _IHMParentForm.AcceptButton = null;
                _IHMDefaultButtonsSaved = true;
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            // All flags are reported false with the inactive state, without changing the stored
            // flags.
            _notifyActionMethod(this, false, false, false, false, false, false);

            // restauration des boutons par défaut pour le refresh sur le focus_lost
            if (_IHMParentForm != null)
            {
                // The buttons saved at the last OnEnter are restored, then the saved flag is reset
                // so the next OnEnter saves them again.
                _IHMParentForm.CancelButton = _IHMDefaultCancelButton;
                _IHMParentForm.AcceptButton = _IHMDefaultAcceptButton;
                _IHMDefaultButtonsSaved = false;
            }
        }

        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            base.OnRowsRemoved(e);

            // Count includes the new-row placeholder when present. For example, deleting one of
            // four data rows leaves 3 + 1 = 4 > 1, so the next selection change reselects the
            // current row.
            if (this.Rows.Count > 1) _selectAfterRemove = true;
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            if (_selectAfterRemove)
            {
                // The flag is cleared before Selected is set. Setting Selected raises
                // SelectionChanged again, and that re-entry then skips this block.
                _selectAfterRemove = false;
                if (this.CurrentCell != null)
                {
                    this.Rows[this.CurrentCell.RowIndex].Selected = true;
                }
            }

            base.OnSelectionChanged(e);

            // Flags are reported only while the grid has focus, so programmatic selection changes
            // on an unfocused grid do not reach the host.
            if (this.Focused)
            {
                _setActionIndicatorsMethod(ref _activateNew, ref _activateCut, ref _activateCopy, ref _activatePaste, ref _activateDelete);
                _notifyActionMethod(this, true, _activateNew, _activateCut, _activateCopy, _activatePaste, _activateDelete);
            }

            // While rows are selected, Cut, Copy and Paste carry real Ctrl shortcuts. Otherwise
            // their ShortcutKeys are None and only the display text is shown, so the menu does not
            // claim those keys.
            if (this.SelectedRows.Count > 0)
            {
                ToolStripItem[] item;
                // Find with false searches only the strip's top-level items. A missing item yields
                // an empty array, which the length test skips.
                item = this.ContextMenuStrip.Items.Find(KeyMenu.Cut, false);
                if (item.Length != 0) ((ToolStripMenuItem)item[0]).ShortcutKeys = ShortcutKeyMenu.Cut;

                item = this.ContextMenuStrip.Items.Find(KeyMenu.Copy, false);
                if (item.Length != 0) ((ToolStripMenuItem)item[0]).ShortcutKeys = ShortcutKeyMenu.Copy;

                item = this.ContextMenuStrip.Items.Find(KeyMenu.Paste, false);
                if (item.Length != 0) ((ToolStripMenuItem)item[0]).ShortcutKeys = ShortcutKeyMenu.Paste;
            }
            else
            {
                ToolStripItem[] item;

                item = this.ContextMenuStrip.Items.Find(KeyMenu.Cut, false);
                if (item.Length != 0)
                {
                    ((ToolStripMenuItem)item[0]).ShortcutKeys = Keys.None;
                    ((ToolStripMenuItem)item[0]).ShortcutKeyDisplayString = "Ctlr+X";
                }

                item = this.ContextMenuStrip.Items.Find(KeyMenu.Copy, false);
                if (item.Length != 0)
                {
                    ((ToolStripMenuItem)item[0]).ShortcutKeys = Keys.None;
                    ((ToolStripMenuItem)item[0]).ShortcutKeyDisplayString = "Ctlr+C";
                }

                item = this.ContextMenuStrip.Items.Find(KeyMenu.Paste, false);
                if (item.Length != 0)
                {
                    ((ToolStripMenuItem)item[0]).ShortcutKeys = Keys.None;
                    ((ToolStripMenuItem)item[0]).ShortcutKeyDisplayString = "Ctlr+V";
                }
            }
        }


        /// <summary>
        /// Runs before the menu is shown. The flags are recomputed and applied to the five items so
        /// the menu matches the current selection and buffer.
        /// </summary>
        private void uxContextMenuStrip_Opening(Object sender, CancelEventArgs e)
        {
            _setActionIndicatorsMethod(ref _activateNew, ref _activateCut, ref _activateCopy, ref _activatePaste, ref _activateDelete);

            // These name lookups need all five items on this strip. They exist because this
            // handler is attached in the same block that adds them.
            ContextMenuStrip.Items[KeyMenu.New].Enabled = _activateNew;
            ContextMenuStrip.Items[KeyMenu.Cut].Enabled = _activateCut;
            ContextMenuStrip.Items[KeyMenu.Copy].Enabled = _activateCopy;
            ContextMenuStrip.Items[KeyMenu.Paste].Enabled = _activatePaste;
            ContextMenuStrip.Items[KeyMenu.Delete].Enabled = _activateDelete;
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDown(e);
            // changer la selection
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.ClearSelection();

                // A click on a row header has ColumnIndex −1 and a column header click has
                // RowIndex −1. In both cases there is no current cell.
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    this.CurrentCell = this.Rows[e.RowIndex].Cells[e.ColumnIndex];
                }
                else
                    this.CurrentCell = null;

                // A data cell click selects that cell alone. A row header click, for example on
                // row 2 with ColumnIndex −1, selects the whole of row 2, which is what enables Cut
                // and Delete.
                if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
                    this.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected = true;
                else
                    if (e.RowIndex >= 0)
                        this.Rows[e.RowIndex].Selected = true;
            }

            // Flags are refreshed after every mouse press on a cell or header, whatever the
            // button.
            _setActionIndicatorsMethod(ref _activateNew, ref _activateCut, ref _activateCopy, ref _activatePaste, ref _activateDelete);
            _notifyActionMethod(this, true, _activateNew, _activateCut, _activateCopy, _activatePaste, _activateDelete);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // This also covers presses outside any cell, such as in the empty area below the last
            // row.
            _setActionIndicatorsMethod(ref _activateNew, ref _activateCut, ref _activateCopy, ref _activatePaste, ref _activateDelete);
            _notifyActionMethod(this, true, _activateNew, _activateCut, _activateCopy, _activatePaste, _activateDelete);

        }


        /// <summary>
        /// Pour remettre les boutons par défaut sur un LostFocus, on doit remonter à la fenetre hiérarchiquement supérieure
        /// </summary>
        /// <returns></returns>
        public Form GetParentForm()
        {
            // Walks up the parent chain until it reaches a UserControl and returns that control's
            // form. For example, a grid placed on a Form with no UserControl between them reaches
            // the top and gets null.
            Control ctl = this.Parent;

            while (!(ctl is UserControl))
            {
                if (ctl.Parent != null)
                {
                    ctl = ctl.Parent;
                }
                else
                {
                    return null;
                }
            }
            return ((UserControl)ctl).ParentForm;
        }

        #endregion

    }
}
