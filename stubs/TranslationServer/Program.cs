// Plain stand-in for the two web translation services that HtmlEditor calls,
// translate.google.cn and fanyi.youdao.com/translate, which no machine here can reach; machine
// translation is not rebuilt. It listens on 127.0.0.1 at the port given on its command line,
// and the code reaches it as its HTTP proxy (http_proxy=http://127.0.0.1:PORT), so each request
// arrives with its absolute URL and its Host. It answers each POST with the same text that was
// sent as its "translation", HTML-escaped, in the page form that HtmlEditor slices, and prints
// one line for each request. Any other host or path gets 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

namespace TranslationServer
{
    public static class Program
    {
        /// <summary>
        /// Serves requests on 127.0.0.1 at the port given as the first argument, until killed.
        /// </summary>
        public static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)).Start();
            }
        }

        /// <summary>
        /// Reads one request from the connection, answers it and closes the connection.
        /// </summary>
        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                string[] requestLine = ReadLine(stream).Split(' ');
                Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
                {
                    int colon = line.IndexOf(':');
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }

                if (headers.ContainsKey("Expect"))
                {
                    Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                }

                string length;
                byte[] body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
                for (int read = 0; read < body.Length;)
                {
                    read += stream.Read(body, read, body.Length - read);
                }

                Uri url = new Uri(requestLine[1], UriKind.RelativeOrAbsolute);
                string host = url.IsAbsoluteUri ? url.Host : headers["Host"].Split(':')[0];
                string path = url.IsAbsoluteUri ? url.AbsolutePath : requestLine[1];
                Dictionary<string, string> form = ParseForm(Encoding.UTF8.GetString(body));
                string page = null;
                if (requestLine[0] == "POST" && host == "translate.google.cn" && path == "/")
                {
                    string text = Uri.UnescapeDataString(Field(form, "text"));
                    Log(host + " " + Field(form, "sl") + " -> " + Field(form, "tl") + ": " + text);
                    string escaped = SecurityElement.Escape(text.Replace("\r\n", "\n").Replace("\n", "<br>"));
                    page = "<html><body><form><input type=hidden name=gtrans value=\"" + escaped + "\"><div id=sug_exp></div></form></body></html>";
                }
                else if (requestLine[0] == "POST" && host == "fanyi.youdao.com" && path == "/translate")
                {
                    string text = WebUtility.UrlDecode(Field(form, "i"));
                    Log(host + " AUTO: " + text);
                    string escaped = SecurityElement.Escape(text.Replace("\r\n", "\n")).Replace("\n", "&#10;");
                    page = "<html><body><p><textarea name=\"o\">" + escaped + "</textarea></p></body></html>";
                }
                else
                {
                    Log(requestLine[0] + " " + requestLine[1] + ": 404");
                }

                byte[] content = Encoding.UTF8.GetBytes(page ?? "Not Found");
                Write(stream, (page == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK")
                    + "\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + content.Length
                    + "\r\nConnection: close\r\n\r\n");
                stream.Write(content, 0, content.Length);
            }
        }

        /// <summary>
        /// Splits a form body into its fields. The values are kept as they were sent.
        /// </summary>
        private static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                {
                    form[pair.Substring(0, equals)] = pair.Substring(equals + 1);
                }
            }

            return form;
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : String.Empty;
        }

        /// <summary>
        /// Prints one line, with the line breaks in it shown as \n.
        /// </summary>
        private static void Log(string line)
        {
            Console.WriteLine(line.Replace("\r\n", "\n").Replace("\n", "\\n"));
        }

        private static string ReadLine(Stream stream)
        {
            List<byte> line = new List<byte>();
            for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
            {
                line.Add((byte)b);
            }

            return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
