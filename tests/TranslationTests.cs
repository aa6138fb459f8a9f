/*
 * Starts a separate translation server under mono on a free loopback port and makes it the default
 * proxy for web requests. It then checks the editor's translation methods against both the text
 * left in the box and the lines the server prints. Through IClassFixture, the one ServerFixture
 * instance and its process are shared by every test in TranslationTests. The server's output lines
 * collect in a locked list, and WaitForLog polls that list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the translation stand-in on a free port of 127.0.0.1, makes it the proxy of every
    /// web request, and keeps the lines it prints.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process server;
        private readonly List<string> log = new List<string>();

        public ServerFixture()
        {
            // Binding to port 0 makes the OS choose a free port, and the listener is stopped at
            // once so the server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TranslationServer.exe");
            // The path is quoted so a base directory with spaces stays one argument, and the port
            // is the only other argument.
            this.server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + this.Port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Output lines arrive on another thread, so each one is added under the lock that
            // WaitForLog also takes; e.Data is null at end of stream, which is why WaitForLog
            // skips nulls.
            this.server.OutputDataReceived += (sender, e) =>
            {
                lock (this.log)
                {
                    this.log.Add(e.Data);
                }
            };
            this.server.BeginOutputReadLine();
            // Blocks until the server prints a line starting with "listening", so no request is
            // sent before the server is ready; a timeout is not checked here.
            this.WaitForLog(line => line.StartsWith("listening"));
            // This proxy is process-wide, so every test's web requests go to the server.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + this.Port);
        }

        public int Port { get; }

        /// <summary>
        /// Waits up to ten seconds for a line that matches, and says whether one came.
        /// </summary>
        public bool WaitForLog(Func<string, bool> match)
        {
            // 200 polls of 50 ms make the ten-second limit; the whole log is searched, so a line
            // printed during an earlier test also matches.
            for (int i = 0; i < 200; i++)
            {
                lock (this.log)
                {
                    if (this.log.Any(line => line != null && match(line)))
                    {
                        return true;
                    }
                }

                Thread.Sleep(50);
            }

            return false;
        }

        public void Dispose()
        {
            this.server.Kill();
        }
    }

    /// <summary>
    /// The translations, changePage and hideToolStripToolBar, against the translation stand-in.
    /// </summary>
    public class TranslationTests : EditorTest, IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public TranslationTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void GetParameterZhCNShowsTheRoundTripEachTime()
        {
            // Two passes check that a second call on the same text still makes the round trip.
            for (int i = 0; i < 2; i++)
            {
                this.box.Text = "翻译 &amp; \"文本\"";
                this.editor.getParameter("zh-CN");
            }

            Assert.Equal("翻译 &amp; \"文本\"", this.box.Document.Body.InnerText);
            // Each expected line names the host, the direction and the text exactly as it was set.
            Assert.True(this.server.WaitForLog(line => line == "translate.google.cn zh-CN -> en: 翻译 &amp; \"文本\""));
            Assert.True(this.server.WaitForLog(line => line == "translate.google.cn en -> zh-CN: 翻译 &amp; \"文本\""));
        }

        [Fact]
        public void GetParameterZhTWShowsTraditionalCharacters()
        {
            this.box.Text = "简体中文";
            this.editor.getParameter("zh-TW");
            Assert.Equal("簡體中文", this.box.Document.Body.InnerText);
        }

        [Fact]
        public void TranslateYodaoShowsTheRoundTrip()
        {
            this.box.Document.Body.InnerText = "有道 & \"词\"\r\n典";
            this.editor.translateYodao();
            Assert.Equal("有道 & \"词\"\r\n典", this.box.Document.Body.InnerText);
            // Where the text held CR LF, the expected log line holds a literal backslash followed
            // by n.
            Assert.True(this.server.WaitForLog(line => line == "fanyi.youdao.com AUTO: 有道 & \"词\"\\n典"));
        }

        [Fact]
        public void NoServiceEndsWithTheRedNotice()
        {
            // Nothing listens on loopback port 1, so each request fails.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            List<Form> answered = new List<Form>();
            // Dialogs that appear are closed and recorded; the two calls are expected to raise
            // four in all.
            System.Windows.Forms.Timer timer = AnswerDialogs(form => form.Close(), answered);
            try
            {
                this.box.Text = "文本";
                this.editor.getParameter("zh-CN");
                Assert.Equal("<font color=\"red\">结果为空</font>", this.box.Text);
                this.box.Text = "文本";
                this.editor.translateYodao();
                Assert.Equal("<font color=\"red\">结果为空</font>", this.box.Text);
                Assert.Equal(4, answered.Count);
            }
            finally
            {
                timer.Stop();
                // Restores the fixture proxy so later tests sharing the server still reach it.
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + this.server.Port);
            }
        }

        [Fact]
        public void ChangePageTogglesTheToolbarAndPutsBackTheText()
        {
            using (Form form = new Form())
            {
                // The editor is put on a shown form because Visible reads false while the parent
                // is hidden.
                form.Controls.Add(this.editor);
                form.Show();
                this.box.Text = "<b>原文</b>";
                this.editor.getParameter("zh-CN");
                Assert.False(this.bar.Visible);
                Assert.Equal("<b>原文</b>", this.box.Document.Body.InnerText);

                this.box.Text = "译文";
                // The first changePage shows the bar and puts back the original text, and the
                // second hides the bar and empties the box.
                this.editor.changePage();
                Assert.True(this.bar.Visible);
                Assert.Equal("<b>原文</b>", this.box.Text);
                this.editor.changePage();
                Assert.False(this.bar.Visible);
                Assert.Equal(string.Empty, this.box.Text);

                this.editor.hideToolStripToolBar();
                Assert.True(this.bar.Visible);
            }
        }
    }
}
