// Plain stand-in for the browser engine behind System.Windows.Forms.WebBrowser (MSHTML), a
// renderer that is not rebuilt here. Mono's WebBrowser has no engine on Debian, and its
// HtmlDocument runs no editing command, so HtmlEditor could not start. C# binds the names
// WebBrowser, HtmlDocument, HtmlElement, HtmlElementEventArgs and HtmlElementEventHandler in
// src/HtmlEditor.cs to these types of namespace HtmlEditor before those of System.Windows.Forms,
// so that file runs unchanged. They render nothing: the document is an editable text box that
// shows the body's HTML as text, and the editing commands keep what they set for the command
// queries of mshtml.IHTMLDocument2.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using mshtml;

namespace HtmlEditor
{
    /// <summary>
    /// Handles an event of the document.
    /// </summary>
    public delegate void HtmlElementEventHandler(object sender, HtmlElementEventArgs e);

    /// <summary>
    /// The data of an event of the document.
    /// </summary>
    public class HtmlElementEventArgs : EventArgs
    {
    }

    /// <summary>
    /// An editable multiline text box that shows the body's HTML as text.
    /// </summary>
    public class WebBrowser : TextBox
    {
        private HtmlDocument document;

        /// <summary>
        /// Constructor
        /// </summary>
        public WebBrowser()
        {
            this.Multiline = true;
            this.AcceptsReturn = true;
            this.ScrollBars = ScrollBars.Vertical;
        }

        /// <summary>
        /// Raised when a document has been loaded.
        /// </summary>
        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        /// <summary>
        /// Gets or sets whether files may be dropped on the browser. Kept as set.
        /// </summary>
        public bool AllowWebBrowserDrop { get; set; }

        /// <summary>
        /// Gets or sets whether the browser's context menu is shown. Kept as set.
        /// </summary>
        public bool IsWebBrowserContextMenuEnabled { get; set; }

        /// <summary>
        /// Gets the document that is shown.
        /// </summary>
        public HtmlDocument Document
        {
            get { return this.document; }
        }

        /// <summary>
        /// Starts a new document whose body is the given HTML, and raises DocumentCompleted.
        /// </summary>
        public string DocumentText
        {
            get { return this.Text; }
            set
            {
                this.document = new HtmlDocument(this);
                this.Text = value;
                if (this.DocumentCompleted != null)
                {
                    this.DocumentCompleted(this, new WebBrowserDocumentCompletedEventArgs(new Uri("about:blank")));
                }
            }
        }

        /// <summary>
        /// Raises the document's Click when the box is clicked.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (this.document != null)
            {
                this.document.RaiseEvent(true);
            }
        }

        /// <summary>
        /// Raises the document's Focusing when the box gets the focus.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (this.document != null)
            {
                this.document.RaiseEvent(false);
            }
        }
    }

    /// <summary>
    /// The document in the box. It keeps what each editing command sets, and answers the command
    /// queries from that.
    /// </summary>
    public class HtmlDocument : IHTMLDocument2
    {
        private const string BlockquoteOpen = "<blockquote>";
        private const string BlockquoteClose = "</blockquote>";
        private readonly WebBrowser box;
        private readonly HtmlElement body;
        private readonly Dictionary<string, bool> states = new Dictionary<string, bool>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private string alignment;

        internal HtmlDocument(WebBrowser box)
        {
            this.box = box;
            this.body = new HtmlElement(box, null);
        }

        /// <summary>
        /// Raised when the document is clicked.
        /// </summary>
        public event HtmlElementEventHandler Click;

        /// <summary>
        /// Raised when the document gets the focus.
        /// </summary>
        public event HtmlElementEventHandler Focusing;

        /// <summary>
        /// Gets the body of the document.
        /// </summary>
        public HtmlElement Body
        {
            get { return this.body; }
        }

        /// <summary>
        /// Gets one element for each img tag in the body, in order.
        /// </summary>
        public List<HtmlElement> Images
        {
            get
            {
                List<HtmlElement> images = new List<HtmlElement>();
                foreach (Match match in Regex.Matches(this.box.Text, "<img\\b[^>]*>", RegexOptions.IgnoreCase))
                {
                    images.Add(new HtmlElement(null, match.Value));
                }

                return images;
            }
        }

        /// <summary>
        /// Gets the mshtml.IHTMLDocument2 over this document.
        /// </summary>
        public object DomDocument
        {
            get { return this; }
        }

        /// <summary>
        /// Runs an editing command on the document or on the box's selection.
        /// </summary>
        /// <param name="command">The command, such as "Bold" or "InsertImage"</param>
        /// <param name="showUI">Ignored: the stand-in shows no dialog</param>
        /// <param name="value">The command's value; for CreateLink and InsertImage, when there
        /// is none, the selected text is the address</param>
        public void ExecCommand(string command, bool showUI, object value)
        {
            string selected = this.box.SelectedText;
            switch (command)
            {
                case "Bold":
                case "Italic":
                case "Underline":
                case "InsertOrderedList":
                case "InsertUnorderedList":
                    this.states[command] = !this.queryCommandState(command);
                    break;
                case "JustifyLeft":
                case "JustifyCenter":
                case "JustifyRight":
                case "JustifyFull":
                    this.alignment = command;
                    break;
                case "FontName":
                case "FontSize":
                case "ForeColor":
                    this.values[command] = value;
                    break;
                case "SelectAll":
                    this.box.SelectAll();
                    break;
                case "Delete":
                    this.ReplaceSelection(String.Empty, String.Empty, String.Empty);
                    break;
                case "InsertHorizontalRule":
                    this.ReplaceSelection("<hr>", String.Empty, String.Empty);
                    break;
                case "Indent":
                    this.ReplaceSelection(BlockquoteOpen, selected, BlockquoteClose);
                    break;
                case "Outdent":
                    this.Outdent();
                    break;
                case "CreateLink":
                case "InsertImage":
                    string address = SecurityElement.Escape(value as string ?? selected);
                    if (address.Length == 0)
                    {
                        break;
                    }

                    if (command == "CreateLink")
                    {
                        this.ReplaceSelection("<a href=\"" + address + "\">", selected, "</a>");
                    }
                    else
                    {
                        this.ReplaceSelection("<img src=\"" + address + "\">", String.Empty, String.Empty);
                    }

                    break;
                case "EditMode":
                case "LiveResize":
                    break;
                default:
                    throw new NotSupportedException(command);
            }
        }

        /// <summary>
        /// Gets the value of FontName, FontSize (1 to 7) or ForeColor (red in the low byte).
        /// </summary>
        public object queryCommandValue(string cmdID)
        {
            object value;
            this.values.TryGetValue(cmdID, out value);
            switch (cmdID)
            {
                case "FontName":
                    return value ?? this.box.Font.Name;
                case "FontSize":
                    return value ?? 3;
                case "ForeColor":
                    Color color = value == null ? Color.Black : ColorTranslator.FromHtml((string)value);
                    return color.R | (color.G << 8) | (color.B << 16);
                default:
                    return value;
            }
        }

        /// <summary>
        /// Gets whether a toggled command or an alignment is in force.
        /// </summary>
        public bool queryCommandState(string cmdID)
        {
            bool state;
            this.states.TryGetValue(cmdID, out state);
            return state || cmdID == this.alignment;
        }

        /// <summary>
        /// Raises Click, or else Focusing.
        /// </summary>
        internal void RaiseEvent(bool click)
        {
            HtmlElementEventHandler handler = click ? this.Click : this.Focusing;
            if (handler != null)
            {
                handler(this, new HtmlElementEventArgs());
            }
        }

        /// <summary>
        /// Replaces the selection with before + inner + after, and selects inner.
        /// </summary>
        private void ReplaceSelection(string before, string inner, string after)
        {
            int start = this.box.SelectionStart;
            this.box.Text = this.box.Text.Remove(start, this.box.SelectionLength).Insert(start, before + inner + after);
            this.box.Select(start + before.Length, inner.Length);
        }

        /// <summary>
        /// Removes the blockquote around the selection, if there is one.
        /// </summary>
        private void Outdent()
        {
            string text = this.box.Text;
            int start = this.box.SelectionStart;
            int length = this.box.SelectionLength;
            int open = text.Substring(0, start).LastIndexOf(BlockquoteOpen, StringComparison.OrdinalIgnoreCase);
            int close = text.IndexOf(BlockquoteClose, start + length, StringComparison.OrdinalIgnoreCase);
            if (open < 0 || close < 0)
            {
                return;
            }

            this.box.Text = text.Remove(close, BlockquoteClose.Length).Remove(open, BlockquoteOpen.Length);
            this.box.Select(start - BlockquoteOpen.Length, length);
        }
    }

    /// <summary>
    /// An element of the document: the body, over the box's text, or an img tag.
    /// </summary>
    public class HtmlElement
    {
        private readonly WebBrowser box;
        private readonly string tag;

        internal HtmlElement(WebBrowser box, string tag)
        {
            this.box = box;
            this.tag = tag;
        }

        /// <summary>
        /// Gets or sets the HTML inside the body: the box's text.
        /// </summary>
        public string InnerHtml
        {
            get { return this.box.Text; }
            set { this.box.Text = value; }
        }

        /// <summary>
        /// Gets the body's text with its tags removed and its entities decoded, or sets it as
        /// HTML-encoded text.
        /// </summary>
        public string InnerText
        {
            get { return WebUtility.HtmlDecode(Regex.Replace(this.box.Text, "<[^>]*>", String.Empty)); }
            set { this.box.Text = SecurityElement.Escape(value); }
        }

        /// <summary>
        /// Gets the value of an attribute of the tag, or "" when it has none.
        /// </summary>
        public string GetAttribute(string attributeName)
        {
            Match match = Regex.Match(this.tag, "\\s" + attributeName + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)'|([^\\s>]*))", RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(match.Groups[2].Value + match.Groups[3].Value + match.Groups[4].Value);
        }
    }
}
