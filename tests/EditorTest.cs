using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using mshtml;
using Xunit;

// WinForms tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A real HtmlEditor, reached through its Controls: the toolbar and the browser stand-in.
    /// </summary>
    public abstract class EditorTest : IDisposable
    {
        protected readonly HtmlEditor.HtmlEditor editor = new HtmlEditor.HtmlEditor();
        protected readonly HtmlEditor.WebBrowser box;
        protected readonly ToolStrip bar;
        protected readonly IHTMLDocument2 document;

        protected EditorTest()
        {
            this.box = this.editor.Controls.OfType<HtmlEditor.WebBrowser>().Single();
            this.bar = this.editor.Controls.OfType<ToolStrip>().Single();
            this.document = (IHTMLDocument2)this.box.Document.DomDocument;
        }

        public void Dispose()
        {
            this.editor.Dispose();
        }

        /// <summary>
        /// Gets the toolbar button named toolStripButton + name.
        /// </summary>
        protected ToolStripButton Button(string name)
        {
            return (ToolStripButton)this.bar.Items["toolStripButton" + name];
        }

        /// <summary>
        /// Calls a protected event method of a control, as a click or a key does.
        /// </summary>
        protected static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Answers each modal dialog that opens while the returned timer runs, and lists them.
        /// </summary>
        protected static Timer AnswerDialogs(Action<Form> answer, List<Form> answered)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !answered.Contains(f)).ToList())
                {
                    answered.Add(form);
                    answer(form);
                }
            };
            timer.Start();
            return timer;
        }
    }
}
