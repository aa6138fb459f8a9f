/*
 * Builds a window that holds one HtmlEditor filling it, with a strip of buttons across the top.
 * Each button's label names the editor member it calls, and Images shows the editor's image list
 * one per line in a message box. Application.Run shows the form and handles its messages until it
 * closes.
 */
using System;
using System.Windows.Forms;

namespace Example
{
    /// <summary>
    /// A form with a HtmlEditor docked to fill it, under one strip of buttons that call its public
    /// members.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WinForms controls and their modal dialogs need a single-threaded apartment on the UI
        /// thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            HtmlEditor.HtmlEditor editor = new HtmlEditor.HtmlEditor { Dock = DockStyle.Fill };
            ToolStrip strip = new ToolStrip { Dock = DockStyle.Top };
            strip.Items.Add("zh-CN", null, (sender, e) => editor.getParameter("zh-CN"));
            strip.Items.Add("zh-TW", null, (sender, e) => editor.getParameter("zh-TW"));
            strip.Items.Add("translateYodao", null, (sender, e) => editor.translateYodao());
            strip.Items.Add("changePage", null, (sender, e) => editor.changePage());
            strip.Items.Add("clearBrowser", null, (sender, e) => editor.clearBrowser());
            strip.Items.Add("hideToolStripToolBar", null, (sender, e) => editor.hideToolStripToolBar());
            strip.Items.Add("Images", null, (sender, e) => MessageBox.Show(String.Join(Environment.NewLine, editor.Images), "Images"));

            Form form = new Form { Text = "HtmlEditor example", Width = 800, Height = 500 };
            // The fill control is added before the strip. Docking starts from the end of Controls,
            // so the strip takes the top first and the editor fills the space below it.
            form.Controls.Add(editor);
            form.Controls.Add(strip);
            Application.Run(form);
        }
    }
}
