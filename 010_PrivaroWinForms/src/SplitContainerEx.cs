/*
 * A user control that wraps a SplitContainer and gives each of its two panes a title bar: a
 * ToolStrip with a minimize button, an optional icon, a left title label and a right-aligned
 * label. Clicking a minimize button raises a cancellable event, then flips PanelNMinimized. That
 * setter saves the splitter position as a ratio of the container size, shrinks the pane to its min
 * size and fixes the splitter, or restores the saved ratio. refreshPanel1 and refreshPanel2
 * rebuild each title bar for the pane's state. A title bar turns vertical when a side-by-side pane
 * is minimized. SmallRenderMode picks 10 or 16 pixel button images and restyles both title bars
 * through UpdateRenderMode.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Resources;
using System.ComponentModel;
using Privaro.WinForms.Properties;

namespace Privaro.WinForms
{
    [ToolboxBitmap(typeof(SplitContainerEx))]
    [ToolboxItem(true)]
    [Designer(typeof(SplitContainerExDesigner))]
    public partial class SplitContainerEx : UserControl
    {
        #region Delegate

        /// <summary>
        /// Each pane's expand and collapse events share this signature; a subscriber can set Cancel
        /// to true to stop the state change the click would make.
        /// </summary>
        public delegate void Panel1StateCollapseHandler(object sender, CancelEventArgs e);

        public delegate void Panel1StateExpandHandler(object sender, CancelEventArgs e);

        public delegate void Panel2StateCollapseHandler(object sender, CancelEventArgs e);

        public delegate void Panel2StateExpandHandler(object sender, CancelEventArgs e);
        #endregion

        #region Variable

        /// <summary>
        /// Button images for the two states, taken from _smallImageList or _imageList (index 1
        /// minimized, index 0 maximized). They are set only by the SmallRenderMode setter.
        /// </summary>
        private Image _minimizedImage;
        private Image _maximizedImage;
        /// <summary>
        /// Splitter position as a fraction of SizeOrientation. It is kept so a restore can rebuild
        /// the position after the control has been resized: 300 of 600 px gives 0.5, which becomes
        /// 400 once the size is 800.
        /// </summary>
        private Single _splitterRatioBeforeMinimized;
        /// <summary>
        /// Minimized state of each pane, kept here rather than in the SplitContainer, which has
        /// only the collapsed state; each one drives its refreshPanel method.
        /// </summary>
        private Boolean _panel1Minimized;
        private Boolean _panel2Minimized;
        private ComponentResourceManager _resources;
        /// <summary>
        /// When true, the title bars use 10x10 images, system rendering and a smaller font, and the
        /// icon buttons are hidden.
        /// </summary>
        private Boolean _smallRenderMode;

        #endregion

        #region Constructeur

        public SplitContainerEx()
        {
            InitializeComponent();
            _resources = new ComponentResourceManager(typeof(SplitContainerEx));
        }
        #endregion

        /// <summary>
        /// Length of the inner container along the axis the splitter moves on: its height when the
        /// panes are stacked (Horizontal orientation) and its width when they sit side by side.
        /// </summary>
        private int SizeOrientation
        {
            get { return _splitContainer.Orientation == Orientation.Horizontal ? _splitContainer.Height : _splitContainer.Width; }
            set { if (_splitContainer.Orientation == Orientation.Horizontal) _splitContainer.Height = value;else _splitContainer.Width = value;}

        }

    #region Propriétés

        /// <summary>
        /// Exposes the top or left content panel so the designer can serialize the controls placed
        /// inside it (Content visibility).
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [Description("Panneau en haut ou à gauche")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Panel Panel1
        {
            get { return SubPanel1; }
            set { SubPanel1 = value; }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [Description("Panneau en bas ou à droite")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Panel Panel2
        {
            get { return SubPanel2; }
            set { SubPanel2 = value; }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [Description("Style de peinture appliqué au contrôle")]
        public Boolean SmallRenderMode
        {
            get { return _smallRenderMode; }
            set { 
                _smallRenderMode = value;
                // Index 0 holds the maximized image and index 1 the minimized one, as keyed by the
                // image lists' SetKeyName calls.
                if (_smallRenderMode)
                {
                    _maximizedImage = _smallImageList.Images[0];
                    _minimizedImage = _smallImageList.Images[1];
                }
                else
                {
                    _maximizedImage = _imageList.Images[0];
                    _minimizedImage = _imageList.Images[1];
                }
                // Each button gets the image of its pane's state in the new size.
                _panel1MinimizeToolStripButton.Image = _panel1Minimized ? _minimizedImage : _maximizedImage;
                _panel2MinimizeToolStripButton.Image = _panel2Minimized ? _minimizedImage : _maximizedImage;
                // Restyles both title bars to match the new mode; this runs after the images are
                // swapped.
                UpdateRenderMode(); 
            }
        }

        [Category("Behavior")]
        [Browsable(true)]
        [Description("Orientation horizontale ou verticale des panneaux")]
        public Orientation Orientation
        {
            get { return _splitContainer.Orientation; }
            set { _splitContainer.Orientation = value; }
        }

        [Category("Disposition")]
        [Browsable(true)]
        [Description("définit si un panneau conserve sa taille lorsque le conteneur est redimensionné.")]
        public FixedPanel FixedPanel
        {
            get { return _splitContainer.FixedPanel; }
            set { _splitContainer.FixedPanel = value; }
        }

        [Category("Disposition")]
        [Browsable(true)]
        [Description("Définit si le séparateur est fixe ou mobile.")]
        public Boolean IsSplitterFixed
        {
            get { return _splitContainer.IsSplitterFixed; }
            set { _splitContainer.IsSplitterFixed = value; }
        }

        [Category("Disposition")]
        [Description("Emplacement du séparateur en pixels à partir du bord gauche ou supérieur du SplitContainer. ")]
        [DisplayName("SplitterDistance")]
        public Int32 SplitterDistance
        {
            get { return _splitContainer.SplitterDistance; }
            set
            {
                // Bounds are strict: with SizeOrientation 500 and both min sizes 25, only 26 to
                // 474 are accepted. Other values are ignored without error.
                if ((value > _splitContainer.Panel1MinSize) && (value < SizeOrientation - _splitContainer.Panel2MinSize))
                {
                    // The ratio is always recorded, so a distance set while a pane is minimized or
                    // collapsed is the one applied on restore: 200 of 500 stores 0.4.
                    _splitterRatioBeforeMinimized = (float)value / SizeOrientation;
                    // The inner splitter moves only when both panes are in their normal state;
                    // otherwise it would break the minimized layout.
                    if (!Panel1Minimized && !Panel1Collapsed && !Panel2Minimized && !Panel2Collapsed)
                    {
                        _splitContainer.SplitterDistance = value;
                    }
                }
            }
        }

        [Category("Disposition")]
        [Description("Valeur représentant l'incrément de déplacement du séparateur en pixels.")]
        [DisplayName("SplitterIncrement")]
        public Int32 SplitterIncrement
        {
            get { return _splitContainer.SplitterIncrement; }
            set { _splitContainer.SplitterIncrement = value; }
        }

        [Category("Disposition")]
        [Description("Largeur de la bordure du séparateur en pixels.")]
        [DisplayName("SplitterWidth")]
        public Int32 SplitterWidth
        {
            get { return _splitContainer.SplitterWidth; }
            set { _splitContainer.SplitterWidth = value; }
        }

    #region Panel 1
        [Category("Disposition")]
        [DisplayName("Panel1Collapsed")]
        [Browsable(true)]
        [Description("Détermine si Panel1 est réduit ou développé.")]
        public Boolean Panel1Collapsed
        {
            get { return _splitContainer.Panel1Collapsed; }
            set { _splitContainer.Panel1Collapsed = value; }
        }

        /// <summary>
        /// Minimizing shrinks pane 1 to Panel1MinSize, leaving room for its title bar only, and
        /// locks the splitter; un-minimizing puts the splitter back at its saved ratio.
        /// </summary>
        [Category("Disposition")]
        [DisplayName("Panel1Minimized")]
        [DefaultValue(false)]
        [Description("Minimise le panneau de gauche ou d'en haut.")]
        public Boolean Panel1Minimized
        {
            get { return _panel1Minimized; }
            set
            {
                _panel1Minimized = value;
                if (_panel1Minimized)
                {
                    // The title bar is rebuilt first, with _panel1Minimized already updated, so
                    // its layout matches the pane size set below.
                    refreshPanel1();
                    _splitContainer.SplitterWidth = 1;
                    _splitContainer.IsSplitterFixed = true;
                    // The ratio must be captured before SplitterDistance is moved to the min size,
                    // or the restore would bring back the minimized position.
                    _splitterRatioBeforeMinimized = (float)_splitContainer.SplitterDistance / SizeOrientation;
                    _splitContainer.SplitterDistance = _splitContainer.Panel1MinSize;
                    _splitContainer.Refresh();
                }
                else
                {
                    refreshPanel1();
                    // When pane 2 is still minimized, the splitter stays fixed and is not moved,
                    // so pane 2 keeps its minimized size.
                    if (!_panel2Minimized)
                    {
                        _splitContainer.SplitterWidth = 4;
                        _splitContainer.IsSplitterFixed = false;
                        _splitContainer.SplitterDistance = (int)(_splitterRatioBeforeMinimized * SizeOrientation);
                    }
                }
            }
        }

        [Category("Disposition")]
        [Browsable(true)]
        [Description("Distance minimum en pixels entre le séparateur et le bord gauche ou supérieur de Panel1.")]
        public Int32 Panel1MinSize
        {
            get { return _splitContainer.Panel1MinSize; }
            set { _splitContainer.Panel1MinSize = value; }
        }

        [Category("Disposition")]
        [DisplayName("Panel1ShowToolStrip")]
        [DefaultValue(true)]
        [Description("Affichage de la barre de titre du panneau de gauche ou d'en haut.")]
        public Boolean Panel1ShowToolStrip
        {
            get { return _panel1ToolStrip.Visible; }
            set { _panel1ToolStrip.Visible = value; }
        }

        [DisplayName("Panel1ToolStripText")]
        [DefaultValue("")]
        [Description("Texte de la barre de titre du panneau de gauche ou d'en haut.")]
        public String Panel1ToolStripText
        {
            get { return _panel1ToolStripLabel.Text.Replace("&&", "&"); }
            set
            {
                // A single ampersand would be shown as a mnemonic underline on the next character,
                // so each one is doubled to display it literally. The getter undoes the doubling,
                // so reading the value and setting it back gives the same title.
                _panel1ToolStripLabel.Text = value.Replace("&","&&");
                // Reflows the title label width right away, since the right label's TextChanged
                // handler is only called directly from these setters.
                _rightPanel1ToolStripLabel_TextChanged(null, null);
            }
        }

        [DisplayName("Panel1ToolStripRightText")]
        [DefaultValue("")]
        [Description("Texte à droite dans la barre de titre du panneau de gauche ou d'en haut.")]
        public String Panel1ToolStripRightText
        {
            get { return _rightPanel1ToolStripLabel.Text; }
            set
            {
                _rightPanel1ToolStripLabel.Text = value;
                // A longer or shorter right text changes the space left for the title label, so
                // the strip is reflowed.
                _rightPanel1ToolStripLabel_TextChanged(null, null);
            }
        }

        [Category("Disposition")]
        [DisplayName("Panel1ToolStripImage")]
        [Description("Image de la barre de titre du panneau de gauche ou d'en haut.")]
        public Image Panel1ToolStripImage
        {
            get { return _icon1ToolStripButton.Image; }
            set 
            {
                // A null image hides the icon button, which also drops its width from the title
                // label width computed in _panel1ToolStrip_Resize.
                _icon1ToolStripButton.Visible = (value != null);
                _icon1ToolStripButton.Image = value;
            }
        }
    #endregion
    #region Panel 2
        [Category("Disposition")]
        [Browsable(true)]
        [Description("Détermine si Panel2 est réduit ou développé.")]
        public Boolean Panel2Collapsed
        {
            get { return _splitContainer.Panel2Collapsed; }
            set { _splitContainer.Panel2Collapsed = value; }
        }

        [Category("Disposition")]
        [DisplayName("Panel2Minimized")]
        [DefaultValue(false)]
        [Description("Minimise le panneau de droite ou d'en bas.")]
        public Boolean Panel2Minimized
        {
            get { return _panel2Minimized; }
            set
            {
                // Minimizing pushes the splitter to SizeOrientation minus Panel2MinSize and locks
                // it; restoring always unlocks it and applies the saved ratio.
                _panel2Minimized = value;
                if (_panel2Minimized)
                {
                    refreshPanel2();
                    _splitContainer.SplitterWidth = 1;
                    _splitContainer.IsSplitterFixed = true;
                    // With pane 1 already minimized, the splitter sits at Panel1MinSize, so the
                    // ratio saved then is kept and the splitter is not moved.
                    if (!_panel1Minimized)
                    {
                        _splitterRatioBeforeMinimized = (float)_splitContainer.SplitterDistance / SizeOrientation;
                        // Example: SizeOrientation 600 and Panel2MinSize 25 put the splitter at
                        // 575, leaving pane 2 25 px for its title bar.
                        _splitContainer.SplitterDistance = SizeOrientation - _splitContainer.Panel2MinSize;
                    }
                    _splitContainer.Refresh();
                }
                else
                {
                    refreshPanel2();
                    // refreshPanel2 has already applied the same width, unlock and ratio in its
                    // expanded branch; here they are set again from the same ratio.
                    _splitContainer.SplitterWidth = 4;
                    _splitContainer.IsSplitterFixed = false;
                    _splitContainer.SplitterDistance = (int)(_splitterRatioBeforeMinimized * SizeOrientation);
                }
            }
        }

        [Category("Disposition")]
        [Browsable(true)]
        [Description("Distance minimum en pixels entre le séparateur et le bord droite ou inférieur de Panel2.")]
        public Int32 Panel2MinSize
        {
            get { return _splitContainer.Panel2MinSize; }
            set { _splitContainer.Panel2MinSize = value; }
        }

        [Category("Disposition")]
        [DisplayName("Panel2ShowToolStrip")]
        [DefaultValue(true)]
        [Description("Affichage de la barre de titre du panneau de droite ou d'en bas.")]
        public Boolean Panel2ShowToolStrip
        {
            get { return _panel2ToolStrip.Visible; }
            set { _panel2ToolStrip.Visible = value; }
        }

        [Category("Disposition")]
        [DisplayName("Panel2ToolStripText")]
        [Description("Texte de la barre de titre du panneau de droite ou d'en bas.")]
        public String Panel2ToolStripText
        {
            get { return _panel2ToolStripLabel.Text.Replace("&&", "&"); }
            set
            {
                // Same ampersand doubling as the pane 1 title: "R&D" is stored as "R&&D" and read
                // back as "R&D".
                _panel2ToolStripLabel.Text = value.Replace("&", "&&");
                _rightPanel2ToolStripLabel_TextChanged(null, null);
            }
        }

        [DisplayName("Panel2ToolStripRightText")]
        [DefaultValue("")]
        [Description("Texte à droite dans la barre de titre du panneau de droite ou d'en bas.")]
        public String Panel2ToolStripRightText
        {
            get { return _rightPanel2ToolStripLabel.Text; }
            set
            {
                _rightPanel2ToolStripLabel.Text = value;
                _rightPanel2ToolStripLabel_TextChanged(null, null);
            }
        }

        [DisplayName("Panel2ToolStripImage")]
        [DefaultValue("")]
        [Description("Image de la barre de titre du panneau de droite ou d'en bas.")]
        public Image Panel2ToolStripImage
        {
            get { return _icon2ToolStripButton.Image; }
            set { _icon2ToolStripButton.Visible = (value != null); _icon2ToolStripButton.Image = value; }
        }
    #endregion
    #endregion

    #region Event

        /// <summary>
        /// Raised by the pane 1 button before a minimized pane is restored; setting Cancel keeps it
        /// minimized.
        /// </summary>
        [Category("Privaro"),
        Browsable(true),
        Description("Panneau de gauche ou d'en haut s'agrandi.")]
        public event Panel1StateExpandHandler Panel1StateExpand;

        [Category("Privaro"),
        Browsable(true),
        Description("Panneau de gauche ou d'en haut se réduit.")]
        public event Panel1StateCollapseHandler Panel1StateCollapse;

        [Category("Privaro"),
        Browsable(true),
        Description("Panneau de droite ou d'en bas s'agrandi.")]
        public event Panel2StateExpandHandler Panel2StateExpand;

        [Category("Privaro"),
        Browsable(true),
        Description("Panneau de droite ou d'en bas se réduit.")]
        public event Panel2StateCollapseHandler Panel2StateCollapse;

        /// <summary>
        /// Passes the inner SplitContainer's SplitterMoved on, with this control as the sender and
        /// the same event arguments.
        /// </summary>
        [Category("Privaro"),
        Browsable(true),
        Description("Le spillterDistance à changé")]
        public event SplitterEventHandler SplitterMoved;

        /// <summary>
        /// Asks subscribers first, then toggles Panel1Minimized. A handler sees the state from
        /// before the click, and one shared CancelEventArgs carries its answer.
        /// </summary>
        private void Panel1MinimizeToolStripButton_Click(object sender, EventArgs e)
        {
            CancelEventArgs ce = new CancelEventArgs(false);
            if (Panel1Minimized && Panel1StateExpand != null)
            {
                Panel1StateExpand(this, ce);
            }
            if (!Panel1Minimized && Panel1StateCollapse != null)
            {
                Panel1StateCollapse(this, ce);
            }
            // Nothing changes while pane 1 is collapsed, since the splitter is then hidden and a
            // minimized layout has nothing to act on.
            if (ce.Cancel==false && !Panel1Collapsed)
            {
                // Before pane 1 is minimized, a minimized pane 2 is restored. This stops both
                // panes being minimized at once, and the ratio captured next comes from the
                // restored splitter.
                if (Panel2Minimized && !Panel1Minimized)
                {
                    Panel2Minimized = false;
                }
                Panel1Minimized = !Panel1Minimized;
            }
        }

        private void Panel2MinimizeToolStripButton_Click(object sender, EventArgs e)
        {
            CancelEventArgs ce = new CancelEventArgs(false);
            if (Panel2Minimized && Panel2StateExpand != null)
            {
                Panel2StateExpand(this, ce);
            }
            if (!Panel2Minimized && Panel2StateCollapse != null)
            {
                Panel2StateCollapse(this, ce);
            }
            // This button's change also depends on Panel1Collapsed, as in the pane 1 handler.
            if (ce.Cancel==false && !Panel1Collapsed)
            {
                // Mirrors the pane 1 handler: a minimized pane 1 is restored before pane 2 is
                // minimized.
                if (Panel1Minimized && !Panel2Minimized)
                {
                    Panel1Minimized = false;
                }
                Panel2Minimized = !Panel2Minimized;
            }
        }

        private void _splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (SplitterMoved != null)
                SplitterMoved(this,e);
        }
    #endregion

        /// <summary>
        /// Gives the title label whatever length the strip has left. Width example: strip 300,
        /// right label 60, minimize button 23, visible icon 23 gives 300-60-23-23-10 = 184. Strips
        /// of 40 px or less are left alone, which keeps the result from going negative. A vertical
        /// strip, set up for a minimized side-by-side pane, does the same with heights.
        /// </summary>
        private void _panel1ToolStrip_Resize(object sender, EventArgs e)
        {
            if (_panel1ToolStrip.TextDirection == ToolStripTextDirection.Horizontal)
            {
                if (_panel1ToolStrip.Width>40)
                    _panel1ToolStripLabel.Width = _panel1ToolStrip.Width - _rightPanel1ToolStripLabel.Width - _panel1MinimizeToolStripButton.Width - (_icon1ToolStripButton.Visible ? _icon1ToolStripButton.Width : 0) - 10;
            }
            else
            {
                if (_panel1ToolStrip.Height>40) 
                    _panel1ToolStripLabel.Height = _panel1ToolStrip.Height - _rightPanel1ToolStripLabel.Height - _panel1MinimizeToolStripButton.Height - (_icon1ToolStripButton.Visible ? _icon1ToolStripButton.Height : 0) - 10;
            }
        }

        /// <summary>
        /// Same reflow as _panel1ToolStrip_Resize for the pane 2 title bar.
        /// </summary>
        private void _panel2ToolStrip_Resize(object sender, EventArgs e)
        {
            if (_panel2ToolStrip.TextDirection == ToolStripTextDirection.Horizontal)
            {
                if (_panel2ToolStrip.Width > 40) 
                    _panel2ToolStripLabel.Width = _panel2ToolStrip.Width - _rightPanel2ToolStripLabel.Width - _panel2MinimizeToolStripButton.Width - (_icon2ToolStripButton.Visible ? _icon2ToolStripButton.Width : 0) - 10;
            }
            else
            {
                if (_panel2ToolStrip.Height > 40)
                    _panel2ToolStripLabel.Height = _panel2ToolStrip.Height - _rightPanel2ToolStripLabel.Height - _panel2MinimizeToolStripButton.Height - (_icon2ToolStripButton.Visible ? _icon2ToolStripButton.Height : 0) - 10;
            }
        }

        /// <summary>
        /// Called with null arguments from the text setters; it only triggers the reflow, so the
        /// arguments are never read.
        /// </summary>
        private void _rightPanel1ToolStripLabel_TextChanged(object sender, EventArgs e)
        {
            _panel1ToolStrip_Resize(null, null);
        }

        private void _rightPanel2ToolStripLabel_TextChanged(object sender, EventArgs e)
        {
            _panel2ToolStrip_Resize(null, null);
        }

    #region Maximized Minimized Action

        /// <summary>
        /// Lays out the pane 1 title bar for the current _panel1Minimized value and orientation. It
        /// does nothing while the title bar is hidden. Each minimized branch acts only when the
        /// strip's TextDirection differs from the layout it wants, so repeated calls leave the
        /// layout as it is.
        /// </summary>
        private void refreshPanel1()
        {
            if (Panel1ShowToolStrip)
            {
                if (_panel1Minimized)
                {
                    _panel1MinimizeToolStripButton.Image = _minimizedImage;
                    // Stacked panes keep a horizontal title bar even when minimized, because the
                    // pane keeps its full width and only its height drops to Panel1MinSize.
                    if (_splitContainer.Orientation == Orientation.Horizontal)
                    {
                        if (_panel1ToolStrip.TextDirection != ToolStripTextDirection.Horizontal)
                        {
                            // Tag holds 90 while the icon image is rotated for a vertical strip.
                            // Rotating it 270 more brings it back upright, and Tag is reset so the
                            // rotation is not undone twice.
                            if (_icon1ToolStripButton.Image != null && !_smallRenderMode && _icon1ToolStripButton.Tag != null && (int)_icon1ToolStripButton.Tag == 90)
                            {
                                _icon1ToolStripButton.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                _icon1ToolStripButton.Tag = 0;
                            }

                            SubPanel1.BringToFront();
                            _panel1ToolStrip.Dock = DockStyle.Top;
                            SubPanel1.Dock = DockStyle.Fill;
                            _panel1ToolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
                            _panel1ToolStrip.TextDirection = ToolStripTextDirection.Horizontal;
                            _panel1ToolStripLabel.TextAlign = ContentAlignment.MiddleLeft;
                            _panel1ToolStrip.Height = _splitContainer.Panel1MinSize;
                        }
                    }
                    else
                    {
                        // Side-by-side panes shrink to Panel1MinSize in width, so the title bar
                        // becomes a vertical strip with its text turned 90 degrees.
                        if (_panel1ToolStrip.TextDirection != ToolStripTextDirection.Vertical90)
                        {
                            if (_icon1ToolStripButton.Image != null && !_smallRenderMode)
                            {
                                // RotateFlip changes the Image object assigned through
                                // Panel1ToolStripImage itself, so Tag guards against rotating it a
                                // second time. Small render mode skips rotation because the icon
                                // is hidden there.
                                if (_icon1ToolStripButton.Tag ==null || (int)_icon1ToolStripButton.Tag != 90)
                                { 
                                    _icon1ToolStripButton.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                    _icon1ToolStripButton.Tag = 90;
                                }
                            }
                            // Undocking lets the strip be sized as a narrow column; BringToFront
                            // draws it over the content panel, which no longer fills the pane.
                            SubPanel1.Dock = DockStyle.None;
                            _panel1ToolStrip.Dock = DockStyle.None;
                            _panel1ToolStrip.BringToFront();
                            _panel1ToolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                            _panel1ToolStrip.TextDirection = ToolStripTextDirection.Vertical90;
                            _panel1ToolStripLabel.TextAlign = ContentAlignment.TopCenter;
                            _panel1ToolStrip.Left = 0;
                            _panel1ToolStrip.Top = 0;
                            // The column is exactly as wide as the minimized pane and as tall as
                            // the pane.
                            _panel1ToolStrip.Width = _splitContainer.Panel1MinSize;
                            _panel1ToolStrip.Height = _splitContainer.Panel1.Height;
                        }
                    }
                }
                else
                {
                    _panel1MinimizeToolStripButton.Image = _maximizedImage;
                    // Restoring always goes back to a horizontal title bar docked at the top, with
                    // the content panel filling the rest. Any rotation of the icon is undone
                    // first.
                    if (_icon1ToolStripButton.Image != null && !_smallRenderMode && _icon1ToolStripButton.Tag != null && (int)_icon1ToolStripButton.Tag == 90)
                    {
                        _icon1ToolStripButton.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        _icon1ToolStripButton.Tag = 0;
                    }

                    SubPanel1.BringToFront();
                    _panel1ToolStrip.Dock = DockStyle.Top;
                    SubPanel1.Dock = DockStyle.Fill;
                    _panel1ToolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
                    _panel1ToolStrip.TextDirection = ToolStripTextDirection.Horizontal;
                    _panel1ToolStripLabel.TextAlign = ContentAlignment.MiddleLeft;
                    _panel1ToolStrip.Height = _splitContainer.Panel1MinSize;
                }
            }
        }

        /// <summary>
        /// Same layout rules as refreshPanel1, applied to pane 2 with Panel2MinSize and the pane 2
        /// controls.
        /// </summary>
        private void refreshPanel2()
        {
            if (Panel2ShowToolStrip)
            {
                if (_panel2Minimized)
                {
                    _panel2MinimizeToolStripButton.Image = _minimizedImage;
                    if (_splitContainer.Orientation == Orientation.Horizontal)
                    {
                        if (_panel2ToolStrip.TextDirection != ToolStripTextDirection.Horizontal)
                        {
                            if (_icon2ToolStripButton.Image != null && !_smallRenderMode && _icon2ToolStripButton.Tag != null && (int)_icon2ToolStripButton.Tag == 90)
                            {
                                _icon2ToolStripButton.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                _icon2ToolStripButton.Tag = 0;
                            }

                            SubPanel2.BringToFront();
                            _panel2ToolStrip.Dock = DockStyle.Top;
                            SubPanel2.Dock = DockStyle.Fill;
                            _panel2ToolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
                            _panel2ToolStrip.TextDirection = ToolStripTextDirection.Horizontal;
                            _panel2ToolStripLabel.TextAlign = ContentAlignment.MiddleLeft;
                            _panel2ToolStrip.Height = _splitContainer.Panel2MinSize;
                        }
                    }
                    else
                    {
                        if (_panel2ToolStrip.TextDirection != ToolStripTextDirection.Vertical90)
                        {
                            // As for pane 1, Tag tracks the rotation so a second vertical layout
                            // does not turn the icon image further.
                            if (_icon2ToolStripButton.Image != null && !_smallRenderMode)
                            {
                                if (_icon2ToolStripButton.Tag == null || (int)_icon2ToolStripButton.Tag != 90)
                                {
                                    _icon2ToolStripButton.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                    _icon2ToolStripButton.Tag = 90;
                                }
                            }
                            SubPanel2.Dock = DockStyle.None;
                            _panel2ToolStrip.Dock = DockStyle.None;
                            _panel2ToolStrip.BringToFront();
                            _panel2ToolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                            _panel2ToolStrip.TextDirection = ToolStripTextDirection.Vertical90;
                            _panel2ToolStripLabel.TextAlign = ContentAlignment.TopCenter;
                            _panel2ToolStrip.Left = 0;
                            _panel2ToolStrip.Top = 0;
                            _panel2ToolStrip.Width = _splitContainer.Panel2MinSize;
                            _panel2ToolStrip.Height = _splitContainer.Panel2.Height;
                        }
                    }
                }
                else
                {
                    // Unlike refreshPanel1, this expanded branch also unlocks the splitter, sets
                    // its width back to 4 and restores it to the saved ratio.
                    _panel2MinimizeToolStripButton.Image = _maximizedImage;
                    if (_icon2ToolStripButton.Image != null && !_smallRenderMode && _icon2ToolStripButton.Tag != null && (int)_icon2ToolStripButton.Tag == 90)
                    {
                        _icon2ToolStripButton.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        _icon2ToolStripButton.Tag = 0;
                    }

                    SubPanel2.BringToFront();
                    _panel2ToolStrip.Dock = DockStyle.Top;
                    SubPanel2.Dock = DockStyle.Fill;
                    _panel2ToolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
                    _panel2ToolStrip.TextDirection = ToolStripTextDirection.Horizontal;
                    _panel2ToolStripLabel.TextAlign = ContentAlignment.MiddleLeft;
                    _panel2ToolStrip.Height = _splitContainer.Panel2MinSize;
                    _splitContainer.SplitterWidth = 4;
                    _splitContainer.IsSplitterFixed = false;
                    _splitContainer.SplitterDistance = (int)(_splitterRatioBeforeMinimized * SizeOrientation);
                }
            }
        }
    #endregion
        
        /// <summary>
        /// Applies the look chosen by _smallRenderMode to both title bars. The new label fonts copy
        /// every attribute of the pane 1 label's current font but its size.
        /// </summary>
        private void UpdateRenderMode()
        {
            Font f = _panel1ToolStripLabel.Font;
            // Labels must not auto-size, or the widths set by the resize handlers would be
            // overridden; both branches turn it off for the pane 2 label too.
            _panel1ToolStripLabel.AutoSize = false;
            if (_smallRenderMode)
            {
                _panel2ToolStripLabel.AutoSize = false;
                // Small mode draws flat strips in ControlDark with 10x10 images. Tooltips on the
                // labels help with titles that the narrower space cuts off.
                _panel1ToolStrip.RenderMode = ToolStripRenderMode.System;
                _panel1ToolStrip.BackColor = SystemColors.ControlDark;
                _panel1ToolStrip.ImageScalingSize = new Size(10, 10);
                _panel1ToolStrip.Height = _splitContainer.Panel1MinSize;
                _panel1ToolStripLabel.BackColor = SystemColors.ControlDark;
                _panel1ToolStripLabel.AutoToolTip = true;
                // The label font drops to 8.25 points, keeping the name, style, unit and GDI
                // settings of the pane 1 label's current font.
                _panel1ToolStripLabel.Font = new Font(f.Name, 8.25f, f.Style, f.Unit, f.GdiCharSet, f.GdiVerticalFont);
                _icon1ToolStripButton.Visible = false;
                _panel2ToolStrip.RenderMode = ToolStripRenderMode.System;
                _panel2ToolStrip.BackColor = SystemColors.ControlDark;
                _panel2ToolStrip.ImageScalingSize = new Size(10, 10);
                _panel2ToolStrip.Height = _splitContainer.Panel2MinSize;
                _panel2ToolStripLabel.BackColor = SystemColors.ControlDark;
                _panel2ToolStripLabel.AutoToolTip = true;
                _panel2ToolStripLabel.Font = new Font(f.Name, 8.25f, f.Style, f.Unit, f.GdiCharSet, f.GdiVerticalFont);
                _icon2ToolStripButton.Visible = false;
                
            }
            else
            {
                // Normal mode goes back to the manager renderer and the default colors. It uses
                // 16x16 images, 27 px labels and a 9.25 point font.
                _panel2ToolStripLabel.AutoSize = false;
                _panel1ToolStrip.RenderMode = ToolStripRenderMode.ManagerRenderMode;
                _panel1ToolStrip.ResetBackColor();
                _panel1ToolStripLabel.ResetBackColor();
                _panel2ToolStrip.RenderMode = ToolStripRenderMode.ManagerRenderMode;
                _panel2ToolStrip.ResetBackColor();
                _panel2ToolStripLabel.ResetBackColor();
                _panel1ToolStrip.ImageScalingSize = new Size(16, 16);
                _panel1ToolStrip.Height = _splitContainer.Panel1MinSize;
                _panel1ToolStripLabel.AutoToolTip = false;
                _panel1ToolStripLabel.Height = 27;
                // Both labels take the 9.25 point size from the same base font f.
                _panel1ToolStripLabel.Font = new Font(f.Name, 9.25f, f.Style, f.Unit, f.GdiCharSet, f.GdiVerticalFont);

                _panel2ToolStrip.ImageScalingSize = new Size(16, 16);
                _panel2ToolStrip.Height = _splitContainer.Panel2MinSize;
                _panel2ToolStripLabel.AutoToolTip = false;
                _panel2ToolStripLabel.Height = 27;
                _panel2ToolStripLabel.Font = new Font(f.Name, 9.25f, f.Style, f.Unit, f.GdiCharSet, f.GdiVerticalFont);
            }
        }
    }
}
