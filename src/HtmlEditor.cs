/*
 * Provides a WinForms rich-text editing control in which a toolbar drives an editable WebBrowser
 * document through MSHTML editing commands. After each click, keystroke or focus change,
 * RefreshToolBar reads the command state back, so the buttons and combo boxes mirror the
 * formatting at the caret. A counter (dataUpdate, read through Updating) is raised while the
 * toolbar is written from code, so the change handlers this triggers return without sending a
 * command back to the document. The public translation methods take the body content and post it
 * to a web translation endpoint twice, feeding the first result into the second request. They cut
 * each result out of the returned page with fixed markers and string offsets, then show it in the
 * body as plain text. changePage switches the body between the editable HTML kept in editText and
 * that plain-text view, and hides the toolbar in the latter.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using mshtml;
using EncodeMy;

namespace HtmlEditor
{
    /// <summary>
    /// The control owns the toolbar and browser that InitializeComponent creates, and it adds both
    /// to its Controls collection.
    /// </summary>
    public class HtmlEditor : UserControl
    {
        #region FontSize struct

        /// <summary>
        /// Maps the seven HTML font size values, 1 to 7, to the point sizes shown in the size combo
        /// box. The instances are built once and shared, so the combo box items and the results of
        /// Find are the same objects, and assigning SelectedItem matches them by reference.
        /// </summary>
        private class FontSize
        {
            private static List<FontSize> allFontSize = null;

            public static List<FontSize> All
            {
                get
                {
                    // Built on first access. The list order is what Find indexes into, so entry i
                    // holds Value i+1.
                    if (allFontSize == null)
                    {
                        allFontSize = new List<FontSize>();
                        allFontSize.Add(new FontSize(8,1));	// Value 1 - 8pt
                        allFontSize.Add(new FontSize(10, 2));	// Value 2 - 10pt
                        allFontSize.Add(new FontSize(12, 3));	// Value 3 - 12pt
                        allFontSize.Add(new FontSize(14, 4));	// Value 4 - 14pt
                        allFontSize.Add(new FontSize(18, 5));	// Value 5 - 18pt
                        allFontSize.Add(new FontSize(24, 6));	// Value 6 - 24pt
                        allFontSize.Add(new FontSize(36, 7));	// Value 7 - 36pt
                    }

                    return allFontSize;
                }
            }

            /// <summary>
            /// Clamps out-of-range values instead of throwing. Find(0) and Find(-3) give the 8pt
            /// entry, Find(9) gives the 36pt entry, and Find(3) returns All[2], the 12pt entry.
            /// </summary>
            public static FontSize Find(int value)
            {
                if (value < 1)
                {
                    // Use the smallest anything less then 1
                    return All[0];
                }

                if (value > 7)
                {
                    // Use the biggst for anything greater than 7
                    return All[6];
                }

                // Indexable as 0 = 1 and so on
                return All[value - 1];
            }

            private int valueSize;
            private int displaySize;

            /// <summary>
            /// Private, so only the seven entries in All exist. The display size in points comes
            /// first, then the HTML value.
            /// </summary>
            private FontSize(int display, int value)
            {
                displaySize = display;
                valueSize = value;
            }

            public int Value
            {
                get { return valueSize; }
            }

            public int Display
            {
                get { return displaySize; }
            }

            /// <summary>
            /// The combo box shows its items through ToString, so the list reads 8, 10, 12 up to
            /// 36, while the editor is sent Value.
            /// </summary>
            public override string ToString()
            {
                return displaySize.ToString();
            }
        }
        #endregion

        #region ToolStripComboBoxEx

        private class ToolStripComboBoxEx : ToolStripComboBox
        {
            /// <summary>
            /// The width comes from the item's current Width with a floor of 32 pixels, not from
            /// the base measurement. With the 36-pixel size set in InitializeComponent the box
            /// stays 36 wide, while the height still comes from the base result.
            /// </summary>
            public override Size GetPreferredSize(Size constrainingSize)
            {
                Size size = base.GetPreferredSize(constrainingSize);
                size.Width = Math.Max(this.Width, 32);
                return size;
            }
        }

        #endregion

        #region Controls

        private ToolStrip toolStripToolBar;
        private WebBrowser webBrowserBody;
        private ToolStripComboBox toolStripComboBoxName;
        private ToolStripComboBoxEx toolStripComboBoxSize;
        private ToolStripButton toolStripButtonBold;
        private ToolStripButton toolStripButtonItalic;
        private ToolStripButton toolStripButtonUnderline;
        private ToolStripButton toolStripButtonColor;
        private ToolStripSeparator toolStripSeparatorFont;
        private ToolStripButton toolStripButtonNumbers;
        private ToolStripButton toolStripButtonBullets;
        private ToolStripButton toolStripButtonOutdent;
        private ToolStripButton toolStripButtonIndent;
        private ToolStripSeparator toolStripSeparatorFormat;
        private ToolStripButton toolStripButtonLeft;
        private ToolStripButton toolStripButtonCenter;
        private ToolStripButton toolStripButtonRight;
        private ToolStripButton toolStripButtonFull;
        private ToolStripSeparator toolStripSeparatorAlign;
        private ToolStripButton toolStripButtonLine;
        private ToolStripButton toolStripButtonHyperlink;
        private ToolStripButton toolStripButtonPicture;

        #endregion

        #region Properties

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Gets all the images you have in the body
        /// </summary>
        /// <returns>An array containing all the images in the body of the HTML</returns>
        public string[] Images
        {
            get
            {
                List<string> imagesHTML = new List<string>();

                // Reads the live document, so images inserted through the editor are included.
                // Duplicate sources are dropped, keeping the order of first appearance: three
                // images with sources a, b, a give [a, b].
                foreach (HtmlElement elementHTML in webBrowserBody.Document.Images)
                {
                    string src = elementHTML.GetAttribute("src");

                    if (!imagesHTML.Contains(src))
                    {
                        imagesHTML.Add(src);
                    }
                }

                return imagesHTML.ToArray();
            }
        }

        #endregion
        #region Fields

        private string html = String.Empty, html_English=string.Empty;

        #endregion


        private WebBrowser browser = new WebBrowser();

        /// <summary>
        /// Holds the body HTML captured by getParameter, which changePage writes back when it shows
        /// the toolbar again.
        /// </summary>
        private string editText = string.Empty;
        /// <summary>
        /// The text that changePage writes into the body as plain text when it hides the toolbar.
        /// </summary>
        private string showText = string.Empty;
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public HtmlEditor()
        {
            // The counter must be zero before InitializeControls, whose BeginUpdate/EndUpdate pair
            // returns it to this value.
            this.dataUpdate = 0;
            // InitializeComponent has to run first, because InitializeControls fills the combo
            // boxes and wires the browser that it creates.
            this.InitializeComponent();
            this.InitializeControls();
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        #endregion
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The toolbar and browser are child
            // controls, so base.Dispose releases them through the Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HtmlEditor));
            this.toolStripToolBar = new ToolStrip();
            this.toolStripComboBoxName = new ToolStripComboBox();
            this.toolStripComboBoxSize = new ToolStripComboBoxEx();
            this.toolStripButtonBold = new ToolStripButton();
            this.toolStripButtonItalic = new ToolStripButton();
            this.toolStripButtonUnderline = new ToolStripButton();
            this.toolStripButtonColor = new ToolStripButton();
            this.toolStripSeparatorFont = new ToolStripSeparator();
            this.toolStripButtonNumbers = new ToolStripButton();
            this.toolStripButtonBullets = new ToolStripButton();
            this.toolStripButtonOutdent = new ToolStripButton();
            this.toolStripButtonIndent = new ToolStripButton();
            this.toolStripSeparatorFormat = new ToolStripSeparator();
            this.toolStripButtonLeft = new ToolStripButton();
            this.toolStripButtonCenter = new ToolStripButton();
            this.toolStripButtonRight = new ToolStripButton();
            this.toolStripButtonFull = new ToolStripButton();
            this.toolStripSeparatorAlign = new ToolStripSeparator();
            this.toolStripButtonLine = new ToolStripButton();
            this.toolStripButtonHyperlink = new ToolStripButton();
            this.toolStripButtonPicture = new ToolStripButton();
            this.webBrowserBody = new WebBrowser();
            this.toolStripToolBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripToolBar
            // 
            this.toolStripToolBar.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripToolBar.Items.AddRange(new ToolStripItem[] {
                this.toolStripComboBoxName,
                this.toolStripComboBoxSize,
                this.toolStripButtonBold,
                this.toolStripButtonItalic,
                this.toolStripButtonUnderline,
                this.toolStripButtonColor,
                this.toolStripSeparatorFont,
                this.toolStripButtonNumbers,
                this.toolStripButtonBullets,
                this.toolStripButtonOutdent,
                this.toolStripButtonIndent,
                this.toolStripSeparatorFormat,
                this.toolStripButtonLeft,
                this.toolStripButtonCenter,
                this.toolStripButtonRight,
                this.toolStripButtonFull,
                this.toolStripSeparatorAlign,
                this.toolStripButtonLine,
                this.toolStripButtonHyperlink,
                this.toolStripButtonPicture});
            this.toolStripToolBar.Location = new Point(0, 0);
            this.toolStripToolBar.Name = "toolStripToolBar";
            this.toolStripToolBar.Size = new Size(600, 25);
            this.toolStripToolBar.TabIndex = 1;
            this.toolStripToolBar.Text = "Tool Bar";
            // 
            // toolStripComboBoxName
            // 
            this.toolStripComboBoxName.DropDownStyle = ComboBoxStyle.DropDownList;
            this.toolStripComboBoxName.FlatStyle = FlatStyle.System;
            this.toolStripComboBoxName.MaxDropDownItems = 30;
            this.toolStripComboBoxName.Name = "toolStripComboBoxName";
            this.toolStripComboBoxName.Size = new Size(100, 25);
            this.toolStripComboBoxName.SelectedIndexChanged += new EventHandler(this.ToolStripComboBoxName_SelectedIndexChanged);
            // 
            // toolStripComboBoxSize
            // 
            this.toolStripComboBoxSize.DropDownStyle = ComboBoxStyle.DropDownList;
            this.toolStripComboBoxSize.FlatStyle = FlatStyle.System;
            this.toolStripComboBoxSize.Name = "toolStripComboBoxSize";
            this.toolStripComboBoxSize.Size = new Size(36, 25);
            this.toolStripComboBoxSize.SelectedIndexChanged += new EventHandler(this.ToolStripComboBoxSize_SelectedIndexChanged);
            // 
            // toolStripButtonBold
            // 
            this.toolStripButtonBold.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonBold.Image = (Image)resources.GetObject("toolStripButtonBold.Image");
            this.toolStripButtonBold.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonBold.Name = "toolStripButtonBold";
            this.toolStripButtonBold.Size = new Size(23, 22);
            this.toolStripButtonBold.Text = "Bold";
            this.toolStripButtonBold.Click += new EventHandler(this.ToolStripButtonBold_Click);
            // 
            // toolStripButtonItalic
            // 
            this.toolStripButtonItalic.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonItalic.Image = (Image)resources.GetObject("toolStripButtonItalic.Image");
            this.toolStripButtonItalic.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonItalic.Name = "toolStripButtonItalic";
            this.toolStripButtonItalic.Size = new Size(23, 22);
            this.toolStripButtonItalic.Text = "Italic";
            this.toolStripButtonItalic.Click += new EventHandler(this.ToolStripButtonItalic_Click);
            // 
            // toolStripButtonUnderline
            // 
            this.toolStripButtonUnderline.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonUnderline.Image = (Image)resources.GetObject("toolStripButtonUnderline.Image");
            this.toolStripButtonUnderline.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonUnderline.Name = "toolStripButtonUnderline";
            this.toolStripButtonUnderline.Size = new Size(23, 22);
            this.toolStripButtonUnderline.Text = "Underline";
            this.toolStripButtonUnderline.Click += new EventHandler(this.ToolStripButtonUnderline_Click);
            // 
            // toolStripButtonColor
            // 
            this.toolStripButtonColor.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonColor.Image = (Image)resources.GetObject("toolStripButtonColor.Image");
            this.toolStripButtonColor.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonColor.Name = "toolStripButtonColor";
            this.toolStripButtonColor.Size = new Size(23, 22);
            this.toolStripButtonColor.Text = "Font Color";
            this.toolStripButtonColor.Click += new EventHandler(this.ToolStripButtonColor_Click);
            // 
            // toolStripSeparatorFont
            // 
            this.toolStripSeparatorFont.Name = "toolStripSeparatorFont";
            this.toolStripSeparatorFont.Size = new Size(6, 25);
            // 
            // toolStripButtonNumbers
            // 
            this.toolStripButtonNumbers.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonNumbers.Image = (Image)resources.GetObject("toolStripButtonNumbers.Image");
            this.toolStripButtonNumbers.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonNumbers.Name = "toolStripButtonNumbers";
            this.toolStripButtonNumbers.Size = new Size(23, 22);
            this.toolStripButtonNumbers.Text = "Format Numbers";
            this.toolStripButtonNumbers.Click += new EventHandler(this.ToolStripButtonNumbers_Click);
            // 
            // toolStripButtonBullets
            // 
            this.toolStripButtonBullets.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonBullets.Image = (Image)resources.GetObject("toolStripButtonBullets.Image");
            this.toolStripButtonBullets.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonBullets.Name = "toolStripButtonBullets";
            this.toolStripButtonBullets.Size = new Size(23, 22);
            this.toolStripButtonBullets.Text = "Format Bullets";
            this.toolStripButtonBullets.Click += new EventHandler(this.ToolStripButtonBullets_Click);
            // 
            // toolStripButtonOutdent
            // 
            this.toolStripButtonOutdent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonOutdent.Image = (Image)resources.GetObject("toolStripButtonOutdent.Image");
            this.toolStripButtonOutdent.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonOutdent.Name = "toolStripButtonOutdent";
            this.toolStripButtonOutdent.Size = new Size(23, 22);
            this.toolStripButtonOutdent.Text = "Decrease Indentation";
            this.toolStripButtonOutdent.Click += new EventHandler(this.ToolStripButtonOutdent_Click);
            // 
            // toolStripButtonIndent
            // 
            this.toolStripButtonIndent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonIndent.Image = (Image)resources.GetObject("toolStripButtonIndent.Image");
            this.toolStripButtonIndent.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonIndent.Name = "toolStripButtonIndent";
            this.toolStripButtonIndent.Size = new Size(23, 22);
            this.toolStripButtonIndent.Text = "Increase Indentation";
            this.toolStripButtonIndent.Click += new EventHandler(this.ToolStripButtonIndent_Click);
            // 
            // toolStripSeparatorFormat
            // 
            this.toolStripSeparatorFormat.Name = "toolStripSeparatorFormat";
            this.toolStripSeparatorFormat.Size = new Size(6, 25);
            // 
            // toolStripButtonLeft
            // 
            this.toolStripButtonLeft.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLeft.Image = (Image)resources.GetObject("toolStripButtonLeft.Image");
            this.toolStripButtonLeft.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonLeft.Name = "toolStripButtonLeft";
            this.toolStripButtonLeft.Size = new Size(23, 22);
            this.toolStripButtonLeft.Text = "Align Left";
            this.toolStripButtonLeft.Click += new EventHandler(this.ToolStripButtonLeft_Click);
            // 
            // toolStripButtonCenter
            // 
            this.toolStripButtonCenter.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCenter.Image = (Image)resources.GetObject("toolStripButtonCenter.Image");
            this.toolStripButtonCenter.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonCenter.Name = "toolStripButtonCenter";
            this.toolStripButtonCenter.Size = new Size(23, 22);
            this.toolStripButtonCenter.Text = "Center";
            this.toolStripButtonCenter.Click += new EventHandler(this.ToolStripButtonCenter_Click);
            // 
            // toolStripButtonRight
            // 
            this.toolStripButtonRight.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRight.Image = (Image)resources.GetObject("toolStripButtonRight.Image");
            this.toolStripButtonRight.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonRight.Name = "toolStripButtonRight";
            this.toolStripButtonRight.Size = new Size(23, 22);
            this.toolStripButtonRight.Text = "Align Right";
            this.toolStripButtonRight.Click += new EventHandler(this.ToolStripButtonRight_Click);
            // 
            // toolStripButtonFull
            // 
            this.toolStripButtonFull.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonFull.Image = (Image)resources.GetObject("toolStripButtonFull.Image");
            this.toolStripButtonFull.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonFull.Name = "toolStripButtonFull";
            this.toolStripButtonFull.Size = new Size(23, 22);
            this.toolStripButtonFull.Text = "Justify";
            this.toolStripButtonFull.Click += new EventHandler(this.ToolStripButtonFull_Click);
            // 
            // toolStripSeparatorAlign
            // 
            this.toolStripSeparatorAlign.Name = "toolStripSeparatorAlign";
            this.toolStripSeparatorAlign.Size = new Size(6, 25);
            // 
            // toolStripButtonLine
            // 
            this.toolStripButtonLine.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLine.Image = (Image)resources.GetObject("toolStripButtonLine.Image");
            this.toolStripButtonLine.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonLine.Name = "toolStripButtonLine";
            this.toolStripButtonLine.Size = new Size(23, 22);
            this.toolStripButtonLine.Text = "Insert Horizontal Line";
            this.toolStripButtonLine.Click += new EventHandler(this.ToolStripButtonLine_Click);
            // 
            // toolStripButtonHyperlink
            // 
            this.toolStripButtonHyperlink.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonHyperlink.Image = (Image)resources.GetObject("toolStripButtonHyperlink.Image");
            this.toolStripButtonHyperlink.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonHyperlink.Name = "toolStripButtonHyperlink";
            this.toolStripButtonHyperlink.Size = new Size(23, 22);
            this.toolStripButtonHyperlink.Text = "Create a Hyperlink";
            this.toolStripButtonHyperlink.Click += new EventHandler(this.ToolStripButtonHyperlink_Click);
            // 
            // toolStripButtonPicture
            // 
            this.toolStripButtonPicture.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPicture.Image = (Image)resources.GetObject("toolStripButtonPicture.Image");
            this.toolStripButtonPicture.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonPicture.Name = "toolStripButtonPicture";
            this.toolStripButtonPicture.Size = new Size(23, 22);
            this.toolStripButtonPicture.Text = "Insert Picture";
            this.toolStripButtonPicture.Click += new EventHandler(this.ToolStripButtonPicture_Click);
            // 
            // webBrowserBody
            // 
            this.webBrowserBody.AllowWebBrowserDrop = false;
            this.webBrowserBody.Dock = DockStyle.Fill;
            this.webBrowserBody.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserBody.Location = new Point(0, 25);
            this.webBrowserBody.MinimumSize = new Size(20, 20);
            this.webBrowserBody.Name = "webBrowserBody";
            this.webBrowserBody.Size = new Size(600, 425);
            this.webBrowserBody.TabIndex = 0;
            this.webBrowserBody.PreviewKeyDown += new PreviewKeyDownEventHandler(this.webBrowserBody_PreviewKeyDown);
            this.webBrowserBody.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowserBody_DocumentCompleted);
            // 
            // HtmlEditor
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.webBrowserBody);
            this.Controls.Add(this.toolStripToolBar);
            this.Name = "HTMLTextBox";
            this.Size = new Size(600, 450);
            this.toolStripToolBar.ResumeLayout(false);
            this.toolStripToolBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Methods


        /// <summary>
        /// Initialises the controls, filling then with the contents
        /// </summary>
        private void InitializeControls()
        {
            // The update counter is held while the font list and sizes are loaded, so any
            // selection change this causes is ignored by the handlers.
            BeginUpdate();
            // Every installed font family name is listed, in the order FontFamily.Families returns
            // them.
            foreach (FontFamily fontFamily in FontFamily.Families)
            {
                this.toolStripComboBoxName.Items.Add(fontFamily.Name);
            }

            this.toolStripComboBoxSize.Items.AddRange(FontSize.All.ToArray());
            // Gives the browser a blank document before the event wiring and editing commands
            // below use it.
            this.webBrowserBody.DocumentText = String.Empty;
            this.webBrowserBody.Document.Click += new HtmlElementEventHandler(WebBrowserBody_DocumentClick);
            this.webBrowserBody.Document.Focusing += new HtmlElementEventHandler(WebBrowserBody_DocumentFocusing);
            // EditMode makes the blank document editable, and every ExecCommand in the toolbar
            // handlers depends on that.
            this.webBrowserBody.Document.ExecCommand("EditMode", false, null);
            webBrowserBody.Document.ExecCommand("LiveResize", false, null);
            EndUpdate();
        }
     

        /// <summary>
        /// Refresh all the controls in the Toolbar
        /// </summary>
        private void RefreshToolBar()
        {
            // The counter is raised so that assigning Text and SelectedItem below, which fires
            // SelectedIndexChanged, does not send FontName or FontSize back to the document.
            // EndUpdate sits after the catch, so the count is restored even when a query throws.
            BeginUpdate();

            try
            {
                // The state queries go through the MSHTML IHTMLDocument2 interface that lies
                // behind the WinForms document wrapper.
                IHTMLDocument2 idoc = (IHTMLDocument2)this.webBrowserBody.Document.DomDocument;

                this.toolStripComboBoxName.Text = idoc.queryCommandValue("FontName").ToString();
                // The queries run in order. An exception here skips every toolbar state after it,
                // and they keep their previous values. Mixed font sizes give no value, and the size
                // box is left empty.
                this.toolStripComboBoxSize.SelectedItem = idoc.queryCommandValue("FontSize") is int size ? FontSize.Find(size) : null;
                // Each Checked value reflects whether the command is already in effect at the
                // caret, so the Bold button shows as pressed inside bold text.
                this.toolStripButtonBold.Checked = idoc.queryCommandState("Bold");
                this.toolStripButtonItalic.Checked = idoc.queryCommandState("Italic");
                this.toolStripButtonUnderline.Checked = idoc.queryCommandState("Underline");
                this.toolStripButtonNumbers.Checked = idoc.queryCommandState("InsertOrderedList");
                this.toolStripButtonBullets.Checked = idoc.queryCommandState("InsertUnorderedList");
                this.toolStripButtonLeft.Checked = idoc.queryCommandState("JustifyLeft");
                this.toolStripButtonCenter.Checked = idoc.queryCommandState("JustifyCenter");
                this.toolStripButtonRight.Checked = idoc.queryCommandState("JustifyRight");
                this.toolStripButtonFull.Checked = idoc.queryCommandState("JustifyFull");
            }
            catch (Exception e)
            {
                // Failures are only written to the debug output, and the user sees no error.
                Debug.WriteLine(e);
            }

            EndUpdate();
        }

        #endregion
        #region Fields

        /// <summary>
        /// Nesting depth of BeginUpdate calls. Each BeginUpdate has to be paired with one
        /// EndUpdate, or every toolbar handler stays disabled.
        /// </summary>
        private int dataUpdate;

        #endregion

        #region Properties

        /// <summary>
        /// Every toolbar handler checks this first and returns at once while any update is open.
        /// </summary>
        private bool Updating
        {
            get { return (dataUpdate != 0); }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Begin an update of the data
        /// </summary>
        private void BeginUpdate()
        {
            this.dataUpdate++;
        }

        /// <summary>
        /// End an update of the data
        /// </summary>
        private void EndUpdate()
        {
            this.dataUpdate--;
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Called when the name of the font is changed
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripComboBoxName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This guard stops the selection that RefreshToolBar makes from code from re-applying
            // the font to the document.
            if (Updating)
            {
                return;
            }

            // The combo text is one of the family names added in InitializeControls.
            this.webBrowserBody.Document.ExecCommand("FontName", false, this.toolStripComboBoxName.Text);
        }

        /// <summary>
        /// Called when the size of the font is changed
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripComboBoxSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            // A null selection falls back to HTML size 1, the 8pt entry. Otherwise the FontSize's
            // Value, 1 to 7, is passed rather than the point size, so picking 14 sends 4.
            int value = toolStripComboBoxSize.SelectedItem == null ? 1 : (toolStripComboBoxSize.SelectedItem as FontSize).Value;
            this.webBrowserBody.Document.ExecCommand("FontSize", false, value);
        }
        /// <summary>
        /// Called when the bold the text
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonBold_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            // Bold toggles on the selection. The toolbar is refreshed afterwards, so the button's
            // Checked state follows the document rather than the click.
            this.webBrowserBody.Document.ExecCommand("Bold", false, null);

            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when the italic the text
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonItalic_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            this.webBrowserBody.Document.ExecCommand("Italic", false, null);

            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when the underline the text
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonUnderline_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            this.webBrowserBody.Document.ExecCommand("Underline", false, null);

            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when the color of the text must be changed
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonColor_Click(object sender, EventArgs e)
        {
            if (Updating)
                return;

            // ForeColor comes back with red in the low byte and blue in the third byte. For
            // example, 0x0000FF opens the dialog on pure red. A selection of mixed colors gives
            // no value, and the dialog opens on black.
            int colorInt = ((IHTMLDocument2)this.webBrowserBody.Document.DomDocument).queryCommandValue("ForeColor") as int? ?? 0;

            ColorDialog dialog = new ColorDialog();
            // Alpha is fixed at 255, so the dialog always opens on an opaque color.
            dialog.Color = System.Drawing.Color.FromArgb(255,
                (colorInt & 0xFF),
                (colorInt >> 8) & 0xFF,
                (colorInt >> 16) & 0xFF);

            // The dialog is modal. On Cancel nothing is sent to the document, but the toolbar is
            // still refreshed below.
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // For a custom color, Name is the ARGB hex, for example "ff1a2b3c". Removing the
                // first two characters drops the alpha byte and gives "#1a2b3c". A named color
                // such as Red is sent by its name.
                string color = dialog.Color.Name;
                if (!dialog.Color.IsNamedColor)
                    color = "#" + color.Remove(0, 2);

                this.webBrowserBody.Document.ExecCommand("ForeColor", false, color);
            }

            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when format numbers of the text
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonNumbers_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            // InsertOrderedList toggles, so using it inside an existing numbered list removes the
            // numbering, and RefreshToolBar then unchecks the button.
            this.webBrowserBody.Document.ExecCommand("InsertOrderedList", false, null);

            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when format bullets of the text
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonBullets_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            this.webBrowserBody.Document.ExecCommand("InsertUnorderedList", false, null);

            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when the indent of the text must be decreased
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonOutdent_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            this.webBrowserBody.Document.ExecCommand("Outdent", false, null);
            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when the text must be indent
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonIndent_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            this.webBrowserBody.Document.ExecCommand("Indent", false, null);

            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when align the text to the left
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonLeft_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            // RefreshToolBar queries all four Justify states, so the other alignment buttons are
            // unchecked from the document, not here.
            this.webBrowserBody.Document.ExecCommand("JustifyLeft", false, null);

            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when center the text
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonCenter_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            this.webBrowserBody.Document.ExecCommand("JustifyCenter", false, null);

            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when align the text to the right
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonRight_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            this.webBrowserBody.Document.ExecCommand("JustifyRight", false, null);

            this.RefreshToolBar();
        }

        /// <summary>
        /// Called when justify the text
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonFull_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            this.webBrowserBody.Document.ExecCommand("JustifyFull", false, null);

            this.RefreshToolBar();
        }

        private void ToolStripButtonLine_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            // Inserts a horizontal rule at the caret.
            this.webBrowserBody.Document.ExecCommand("InsertHorizontalRule", false, null);

            this.RefreshToolBar();
        }

        private void ToolStripButtonHyperlink_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            // showUI is true, so the browser opens its own dialog to ask for the link address. The
            // null value means nothing is preset.
            this.webBrowserBody.Document.ExecCommand("CreateLink", true, null);

            this.RefreshToolBar();
        }
        /// <summary>
        /// Called when an image is trying to be inserted
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void ToolStripButtonPicture_Click(object sender, EventArgs e)
        {
            if (Updating)
            {
                return;
            }

            // As with CreateLink, the browser's own dialog asks for the picture source.
            this.webBrowserBody.Document.ExecCommand("InsertImage", true, null);

            this.RefreshToolBar();
        }

        private void webBrowserBody_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Verify what is the key that was pressed during typing
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void webBrowserBody_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // PreviewKeyDown fires before the key reaches the document, so the refresh reads the
            // state as it was before this key's edit.
            if (e.IsInputKey)
            {
                return;
            }

            RefreshToolBar();
        }

        /// <summary>
        /// Called when the document on the webbrowser is clicked
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void WebBrowserBody_DocumentClick(object sender, HtmlElementEventArgs e)
        {
            // A click moves the caret, so the toolbar is resynced to the formatting at the new
            // position.
            RefreshToolBar();
        }

        /// <summary>
        /// Called when the document on the webbrowser is focusing
        /// </summary>
        /// <param name="sender">The object that was clicked</param>
        /// <param name="e">The event args</param>
        private void WebBrowserBody_DocumentFocusing(object sender, HtmlElementEventArgs e)
        {
            // Runs when the document gains focus, so the toolbar is also resynced when focus
            // arrives by keyboard or from code.
            RefreshToolBar();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Percent-encodes every UTF-8 byte, letters and digits included, so the text can sit
        /// inside form data without its own &amp; or = splitting fields. "Ab" gives "%41%62" and
        /// "é" gives "%C3%A9". Null or empty input becomes a single space, which encodes as "%20".
        /// </summary>
        private string changeEncoding(string keyword)
        {
            if (keyword == "" || keyword == null) keyword = " ";
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(keyword); //将string按 UTF8编码方式转换为byte[]

            string resultVar = "";
            //快速format
            for (int i = 0; i < bytes.Length; i++)
            {
                resultVar += "%";
                resultVar += bytes[i].ToString("X2");
            }
            return resultVar;
        }
        /// <summary>
        ///  text-url encode, translte text, url decode, text decode
        /// </summary>
        public void getParameter(string language)
        {
            // The toolbar is made visible first, so the changePage call below takes its hiding
            // branch and switches the body to the plain-text view.
            toolStripToolBar.Visible = true;
            // The body HTML, tags included, is what gets encoded and sent.
            string keyword = webBrowserBody.Document.Body.InnerHtml;

            // Saved so that changePage can restore the original HTML when switching back to
            // editing.
            editText = keyword;//reserved for display
            // Used only by the two branches below. Any language other than "zh-CN" or "zh-TW"
            // leaves the body untouched.
            string keyword1 = changeEncoding(keyword);

            if (language == "zh-CN")
            {
                string postData;
                string postData1;

                // The first request asks for zh-CN to en, with the body percent-encoded by
                // changeEncoding.
                postData = "js=y&prev=_t&hl=zh-CN&ie=UTF-8&layout=1&eotf=1&text=" + keyword1 + "&file=&sl=zh-CN&tl=en";
                // On a network failure postGoogleRequest returns a single space. getTransResults
                // then finds no markers and returns an empty string, and the empty-body check at
                // the end shows the red notice.
                string results = postGoogleRequest(postData);
                string obtainedResult = getTransResults(results);

                // The English result is entity-unescaped here and then URL-encoded into the form
                // data.
                string keyword_encodeurl = changeEncoding(escape(obtainedResult));
                // The second request sends the English back as en to zh-CN, so the body ends up
                // holding a round trip of the text from zh-CN to en and back to zh-CN.
                postData1 = "js=y&prev=_t&hl=zh-CN&ie=UTF-8&layout=1&eotf=1&text=" + keyword_encodeurl + "&file=&sl=en&tl=zh-CN";

                string results1 = postGoogleRequest(postData1);
                string obtainedResult1 = getTransResults(results1);
                // Each non-breaking space entity becomes two ordinary spaces, and the rest are
                // decoded.
                obtainedResult1 = WebUtility.HtmlDecode(obtainedResult1.Replace("&#160;", "\u0020\u0020"));

                // changePage runs before the result is written, because its hiding branch itself
                // overwrites the body with showText.
                changePage();
                // InnerText treats the result as plain text, so any markup in it is shown
                // literally rather than rendered.
                webBrowserBody.Document.Body.InnerText = obtainedResult1; //显示翻译结果
            }

            if (language == "zh-TW")
            {
                string postData;
                string postData1;

                postData = "js=y&prev=_t&hl=zh-CN&ie=UTF-8&layout=1&eotf=1&text=" + keyword1 + "&file=&sl=zh-CN&tl=en";
                string results = postGoogleRequest(postData);
                string obtainedResult = getTransResults(results);

                string keyword_encodeurl = changeEncoding(escape(obtainedResult));
                postData1 = "js=y&prev=_t&hl=zh-CN&ie=UTF-8&layout=1&eotf=1&text=" + keyword_encodeurl + "&file=&sl=en&tl=zh-CN";

                string results1 = postGoogleRequest(postData1);
                string obtainedResult1 = getTransResults(results1);
                obtainedResult1 = WebUtility.HtmlDecode(obtainedResult1.Replace("&#160;", "\u0020\u0020"));

                EncodeAltalix converter = new EncodeAltalix();
                // The zh-TW branch repeats the same round trip, then passes the result to
                // SCTCConvert with GB2312 as the source type and Big5 as the target type before it
                // is shown.
                string newcode = converter.SCTCConvert(ConvertType.GB2312, ConvertType.Big5, obtainedResult1);
                changePage();
                webBrowserBody.Document.Body.InnerText = newcode; //显示翻译结果
            }

            // Both empty and null are checked. The notice is written as HTML so that the red font
            // tag is rendered.
            if (webBrowserBody.Document.Body.InnerText == "" || webBrowserBody.Document.Body.InnerText == null)
            {
                webBrowserBody.Document.Body.InnerHtml = "<font color=\"red\">结果为空</font>";
            }
        }

        private string filterGoogleResults(string results)
        {
            string finalResult = "";

            // Splits on the "trans":" marker, ignoring case. Piece 0 is the text before the first
            // marker and is skipped.
            string[] array = Regex.Split(results, "\"trans\":\"", RegexOptions.IgnoreCase);

            for (int i = 1; i < array.Length; i++)
            {
                // Each later piece is cut at its first "," sequence, and the fragments are joined
                // with no separator. A piece that lacks that sequence makes IndexOf return -1 and
                // Substring throw, and nothing here catches it.
                finalResult += array[i].Substring(0, (array[i].IndexOf("\",\"")));
            }
            return clearSymbol(finalResult);
        }
        delegate void DelegateYoudao();
        /// <summary>
        ///  text-url encode, translte text, url decode, text decode
        /// </summary>
        public void translateYodao()
        {
            // As in getParameter, the toolbar is shown first so that changePage hides it.
            toolStripToolBar.Visible = true;
            string postData;
            string postData1;

            #region 有道text web request
           // Unlike getParameter, this sends the body's plain text rather than its HTML and leaves
           // editText unchanged, so changePage later restores whatever HTML was saved before.
           string keyword = webBrowserBody.Document.Body.InnerText;
            postData = keyword;
            // The first result is posted again as the input of the second request.
            // filterYoudaoResults also writes each intermediate result into the body.
            string results = PostWebRequest(postData);
            string obtainedResult = filterYoudaoResults(results);

           postData1 = obtainedResult;
            string results1 = PostWebRequest(postData1);
            string obtainedResult1 = filterYoudaoResults(results1);
            #endregion
            changePage();
            webBrowserBody.Document.Body.InnerText = obtainedResult1;//显示翻译结果
            if (webBrowserBody.Document.Body.InnerText == "" || webBrowserBody.Document.Body.InnerText == null)
            {
                webBrowserBody.Document.Body.InnerHtml = "<font color=\"red\">结果为空</font>";
            }
        }

       

        private void translate()
        {
        }
        
    private string PostWebRequest(string text)
    {
        try
        {
            // A new cookie container for each call, so no cookies carry over between requests.
            CookieContainer cookies = new CookieContainer();  //Cookies
            // The text is URL-encoded, so that "&" or "+" in it stays part of it.
            string postData = "i=" + WebUtility.UrlEncode(text) + "&type=AUTO&action=翻译&ue=UTF-8&keyfrom=fanyi.web&smartresult=dict&smartresult=rule";
            // ContentLength below is set from this UTF-8 byte count rather than the character
            // count, because the form contains non-ASCII text that takes several bytes per
            // character.
            byte[] data = Encoding.UTF8.GetBytes(postData);
            HttpWebRequest wbr = (HttpWebRequest)WebRequest.Create(new Uri("http://fanyi.youdao.com/translate"));  //一定要用WebRequest类
            wbr.CookieContainer = cookies;
            wbr.Method = "POST";
            wbr.ContentType = "application/x-www-form-urlencoded";
            wbr.ContentLength = data.Length;
            Stream stream = wbr.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();
            // GetResponse throws both for connection failures and for HTTP error statuses, and
            // both end in the catch.
            HttpWebResponse res = (HttpWebResponse)wbr.GetResponse();
            StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
            string html = sr.ReadToEnd();
            res.Close();
            // The newline entity becomes CRLF before filterYoudaoResults HTML-decodes the page, so
            // line breaks arrive as CRLF rather than as a bare LF.
            return Regex.Replace(html, "&#10;", "\r\n");
        }
        catch
        {
            MessageBox.Show("连接网络失败");
            // The failure value is a single space. In filterYoudaoResults both IndexOf calls then
            // return -1, which gives Substring(8, -9); that throws, so the caller gets an empty
            // string.
            return " ";
        }
        }

    private string filterYoudaoResults(string results)
    {
        try
        {
            // Locates the output text area by its name attribute.
            int nBegin = results.IndexOf("name=\"o\">");
            int length = results.IndexOf("</textarea></p>") - nBegin;
            // "name=\"o\">" is 9 characters long, so +9 starts just past it and -9 stops right
            // before "</textarea></p>". With the marker at 50 and the end tag at 80, this is
            // Substring(59, 21). Both the body and the caller get the HTML-decoded text.
            string finalResult=WebUtility.HtmlDecode(results.Substring(nBegin+9, length-9));
            webBrowserBody.Document.Body.InnerText = finalResult;
            return finalResult;
        }
        catch
        {
            // On any failure the body is left as it was, and the caller gets an empty string.
            return "";
        }
    }

    private string clearSymbol(string result)
    {
        // Adds a space after every CRLF, then turns each pair of consecutive spaces into %20. "a
        // b" becomes "a%20b", while "x\r\n y" first becomes "x\r\n  y" and then "x\r\n%20y".
        string s1 = Regex.Replace(result, "\r\n", "\r\n ");
        return Regex.Replace(s1, "[ ] ", "%20");
    }

    public void clearBrowser()
    {
        //清空webBrowserBody
        webBrowserBody.Document.ExecCommand("SelectAll", false, null);
        webBrowserBody.Document.ExecCommand("Delete", false, null);
    }


    /// <summary>
    /// Called to change from WYSIWYG to HTML View
    /// </summary>
    public void changePage()
    {
        // Toggles between the two views. Showing the toolbar restores editText as HTML, and
        // hiding it writes showText.
        if (!toolStripToolBar.Visible)
        {
            toolStripToolBar.Visible = true;
            webBrowserBody.Document.Body.InnerHtml = editText;
        }
        else
        {
            toolStripToolBar.Visible = false;
            // InnerText writes showText as literal text, so any tags in it are not rendered.
            webBrowserBody.Document.Body.InnerText = showText;
        }
    }

    public void hideToolStripToolBar()
    {
        // Only the toolbar's visibility changes here, and unlike changePage the body content is
        // left as it is.
        toolStripToolBar.Visible = true;
    }
    /// <summary>
    /// http posted
    /// </summary>
    /// <param name="postData"></param>
    /// <returns></returns>
    private string postGoogleRequest(string postData)
    {
        try
        {
            // A new cookie container for each call, as in PostWebRequest.
            CookieContainer cookies = new CookieContainer();  //Cookies

            // postData is sent exactly as given. Callers percent-encode the text field themselves
            // through changeEncoding.
            byte[] data = Encoding.UTF8.GetBytes(postData);
            HttpWebRequest wbr = (HttpWebRequest)WebRequest.Create(new Uri("http://translate.google.cn/"));  //一定要用WebRequest类
            wbr.CookieContainer = cookies;
            wbr.Method = "POST";
            wbr.ContentType = "application/x-www-form-urlencoded";
            wbr.ContentLength = data.Length;
            Stream stream = wbr.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();

            HttpWebResponse response = (HttpWebResponse)wbr.GetResponse();
            // The response is decoded with Encoding.Default rather than the explicit UTF-8 used in
            // PostWebRequest, so how it is decoded depends on the runtime's default encoding.
            StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.Default);
            string html = reader.ReadToEnd();
            response.Close();
            return html;
        }
        catch
        {
            MessageBox.Show("连接网络失败");
            // As in PostWebRequest, a failure returns a single space. getTransResults then
            // computes Substring(18, -21), which throws, and returns an empty string.
            return " ";
        }
    }

    /// <summary>
    /// obtain name=gtrans
    /// </summary>
    /// <param name="html"></param>
    /// <returns></returns>
    private string getTransResults(string html)
    {
        try
        {
            int nBegin = html.IndexOf("name=gtrans");
            int length = html.IndexOf("<div id=sug_exp>") - nBegin;
            // Skips 19 characters from the start of "name=gtrans" and trims 21 from the span, so
            // the slice ends 2 characters before "<div id=sug_exp>". For example, with the first
            // marker at 100 and the second at 160, this takes Substring(119, 39), which covers
            // characters 119 to 157. If the end marker is missing, length goes negative, Substring
            // throws, and the result is "".
            string finalResult = html.Substring(nBegin+19, length-21);
            // Only the lowercase escaped "&lt;br&gt;" is turned into a line break here.
            return Regex.Replace(finalResult, "&lt;br&gt;", "\r\n "); //响应翻译结果
        }
        catch
        {
            return "";
        }
    }

    private string escape(string html)
    {
        html = html.Replace("&lt;","<");
        html = html.Replace("&gt;",">");
        // The double-escaped apostrophe and quote are replaced directly, because one HtmlDecode
        // pass would only turn "&amp;#39;" into "&#39;" rather than into an apostrophe.
        html = html.Replace("&amp;#39;", "\'");
        html = html.Replace("&amp;quot;", "\"");  //替换引号
        // Runs after &lt; and &gt; are decoded, so "&lt;BR&gt;" reaches this point as "<BR>". The
        // match is case-sensitive.
        html = html.Replace("<BR>", "\r\n"); //还原回车
        // Any other entity, such as "&quot;" or "&amp;", is decoded last.
        return WebUtility.HtmlDecode(html);
    }
    #endregion
    }

}
