using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The toolbar jobs, Images and clearBrowser, through the browser stand-in.
    /// </summary>
    public class ToolbarTests : EditorTest
    {
        [Fact]
        public void FontNameAndSizeAreSentAndReadBackClamped()
        {
            ToolStripComboBox name = (ToolStripComboBox)this.bar.Items["toolStripComboBoxName"];
            ToolStripComboBox size = (ToolStripComboBox)this.bar.Items["toolStripComboBoxSize"];
            // The fifth size entry, at index 4, reads back as FontSize 5.
            name.SelectedIndex = name.Items.Count - 1;
            size.SelectedIndex = 4;
            Assert.Equal(name.Items[name.Items.Count - 1], this.document.queryCommandValue("FontName"));
            Assert.Equal(5, this.document.queryCommandValue("FontSize"));

            // FontSize is set on the document itself, outside 1 to 7. The click refreshes the
            // toolbar, which shows 9 as 36 and 0 as 8.
            this.box.Document.ExecCommand("FontSize", false, 9);
            Raise(this.box, "OnClick", EventArgs.Empty);
            Assert.Equal("36", size.SelectedItem.ToString());
            this.box.Document.ExecCommand("FontSize", false, 0);
            Raise(this.box, "OnClick", EventArgs.Empty);
            Assert.Equal("8", size.SelectedItem.ToString());
        }

        [Fact]
        public void BoldItalicAndUnderlineToggle()
        {
            foreach (string command in new[] { "Bold", "Italic", "Underline" })
            {
                this.Button(command).PerformClick();
                Assert.True(this.Button(command).Checked);
                Assert.True(this.document.queryCommandState(command));
                this.Button(command).PerformClick();
                Assert.False(this.Button(command).Checked);
            }
        }

        [Fact]
        public void ColorDialogOpensOnTheDocumentColorAndSendsTheAnswer()
        {
            this.box.Document.ExecCommand("ForeColor", false, "#1a2b3c");
            Color opened = Color.Empty;
            // PerformClick blocks while the modal dialog runs, so a timer answers it. It reads the
            // ColorDialog from the form's private owner field, sets 0x11, 0x22, 0x33 and presses
            // OK.
            Timer timer = AnswerDialogs(form =>
            {
                ColorDialog dialog = (ColorDialog)form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                opened = dialog.Color;
                dialog.Color = Color.FromArgb(0x11, 0x22, 0x33);
                form.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            }, new List<Form>());
            this.Button("Color").PerformClick();
            timer.Stop();

            Assert.Equal(Color.FromArgb(0x1a, 0x2b, 0x3c).ToArgb(), opened.ToArgb());
            // 0x11 | 0x22 << 8 | 0x33 << 16 = 0x332211.
            Assert.Equal(0x332211, this.document.queryCommandValue("ForeColor"));
        }

        [Fact]
        public void ListsToggleAndIndentWrapsTheSelectionUntilOutdent()
        {
            this.Button("Numbers").PerformClick();
            this.Button("Bullets").PerformClick();
            Assert.True(this.Button("Numbers").Checked);
            Assert.True(this.Button("Bullets").Checked);
            this.Button("Numbers").PerformClick();
            Assert.False(this.Button("Numbers").Checked);

            this.box.Text = "a b";
            this.box.Select(2, 1);
            // Indent wraps "b" and selects it again at 14. Outdent finds the nearest tags around
            // it, removes them and selects back at 2.
            this.Button("Indent").PerformClick();
            Assert.Equal("a <blockquote>b</blockquote>", this.box.Text);
            this.Button("Outdent").PerformClick();
            Assert.Equal("a b", this.box.Text);
        }

        [Fact]
        public void AlignmentIsOneOfFour()
        {
            string[] buttons = { "Left", "Center", "Right", "Full" };
            foreach (string chosen in buttons)
            {
                this.Button(chosen).PerformClick();
                Assert.Equal(new[] { chosen }, buttons.Where(b => this.Button(b).Checked));
            }
        }

        [Fact]
        public void LineLinkAndPictureChangeTheBodyAtTheSelection()
        {
            this.box.Text = "site pic.png";
            this.box.Select(0, 4);
            // The selected text "site" becomes both the address and the text of the link.
            this.Button("Hyperlink").PerformClick();
            Assert.Equal("<a href=\"site\">site</a> pic.png", this.box.Text);

            this.box.Select(this.box.Text.Length - 7, 7);
            // "pic.png" becomes an img source. Then an empty selection at 0 takes the hr.
            this.Button("Picture").PerformClick();
            Assert.Equal("<a href=\"site\">site</a> <img src=\"pic.png\">", this.box.Text);

            this.box.Select(0, 0);
            this.Button("Line").PerformClick();
            Assert.Equal("<hr><a href=\"site\">site</a> <img src=\"pic.png\">", this.box.Text);
        }

        [Fact]
        public void ImagesListsEachSourceOnceInFirstSeenOrder()
        {
            // The tags use an upper-case name, a single-quoted value with an entity, and an
            // unquoted repeat. The repeat is dropped and &amp; decodes to &.
            this.box.Text = "<IMG src=\"b.png\"> <p><img alt=x src='a&amp;1.png'></p> <img src=b.png>";
            Assert.Equal(new[] { "b.png", "a&1.png" }, this.editor.Images);
        }

        [Fact]
        public void ClearBrowserEmptiesTheDocument()
        {
            this.box.Text = "<b>text</b>";
            this.editor.clearBrowser();
            Assert.Equal(string.Empty, this.box.Document.Body.InnerHtml);
        }

        [Fact]
        public void ClickKeyAndFocusRefreshTheToolbarFromTheDocument()
        {
            using (Form form = new Form())
            {
                // Focus needs the editor in a shown form. Each refresh path (click,
                // PreviewKeyDown, regained focus) follows a direct document change, and DoEvents
                // delivers the focus messages.
                form.Controls.Add(this.editor);
                form.Show();
                this.box.Document.ExecCommand("Bold", false, null);
                Raise(this.box, "OnClick", EventArgs.Empty);
                Assert.True(this.Button("Bold").Checked);

                this.box.Document.ExecCommand("Italic", false, null);
                Raise(this.box, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.End));
                Assert.True(this.Button("Italic").Checked);

                this.box.Document.ExecCommand("JustifyCenter", false, null);
                this.bar.Focus();
                this.box.Focus();
                Application.DoEvents();
                Assert.True(this.Button("Center").Checked);
            }
        }
    }
}
