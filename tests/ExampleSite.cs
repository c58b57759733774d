using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SoldaTro.Tests
{
    /// <summary>
    /// Serves the example host with its own start command on a free loopback port, and stops it.
    /// </summary>
    public class ExampleSite : IDisposable
    {
        private readonly Process _Process;
        private readonly int _Port;

        public ExampleSite()
        {
            string Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "example", "start")))
                Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            do
                _Port = FreePort();
            while (!IsFree(_Port + 1));

            ProcessStartInfo Start = new ProcessStartInfo(Path.Combine(Root, "example", "start"));
            Start.UseShellExecute = false;
            Start.RedirectStandardOutput = true;
            Start.EnvironmentVariables["PORT"] = _Port.ToString();
            Start.EnvironmentVariables["NO_BUILD"] = "1";
            _Process = Process.Start(Start);
            _Process.OutputDataReceived += delegate { };
            _Process.BeginOutputReadLine();

            // The first request compiles the page, so the site is given a while to answer.
            for (int Try = 0; ; Try++) {
                try {
                    new EditorPage(Url("type=SoldaTro.DataTypes.ContentTreeDataType"));
                    return;
                } catch (WebException) {
                    if (Try == 120) { Dispose(); throw; }
                    Thread.Sleep(1000);
                }
            }
        }

        public string Url(string Query)
        {
            return "http://127.0.0.1:" + _Port + "/Default.aspx?" + Query;
        }

        private static int FreePort()
        {
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            int Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            Listener.Stop();
            return Port;
        }

        private static bool IsFree(int Port)
        {
            try {
                TcpListener Listener = new TcpListener(IPAddress.Loopback, Port);
                Listener.Start();
                Listener.Stop();
                return true;
            } catch (SocketException) {
                return false;
            }
        }

        public void Dispose()
        {
            // SIGTERM, so that the start command stops nginx and the FastCGI server itself.
            Process.Start("kill", _Process.Id.ToString()).WaitForExit();
            _Process.WaitForExit(30000);
        }
    }

    [CollectionDefinition("Example site")]
    public class ExampleSiteCollection : ICollectionFixture<ExampleSite> { }

    /// <summary>
    /// The example page as a browser holds it: it posts the form back with the fields it read.
    /// </summary>
    public class EditorPage
    {
        private readonly string _Url;
        private readonly NameValueCollection _Carried = new NameValueCollection();
        public string Html { get; private set; }

        public EditorPage(string Url)
        {
            _Url = Url;
            using (WebClient Client = new WebClient())
                Html = Client.DownloadString(Url);
        }

        private string Find(string Pattern)
        {
            return WebUtility.HtmlDecode(Regex.Match(Html, Pattern).Groups[1].Value);
        }

        private string TreeId {
            get { return Find("__doPostBack\\(&#39;([^&]+)&#39;,&#39;sel\\|"); }
        }

        private string Post(string Target, string Argument, params string[] Fields)
        {
            NameValueCollection Form = new NameValueCollection();
            foreach (Match Input in Regex.Matches(Html, "<input type=\"(?:hidden|text)\"[^>]*>")) {
                string Value = Regex.Match(Input.Value, "value=\"([^\"]*)\"").Groups[1].Value;
                Form[WebUtility.HtmlDecode(Regex.Match(Input.Value, "name=\"([^\"]*)\"").Groups[1].Value)] = WebUtility.HtmlDecode(Value);
            }
            foreach (string Carried in _Carried.AllKeys)
                Form[Carried] = _Carried[Carried];
            _Carried.Clear();
            Form["__EVENTTARGET"] = Target;
            Form["__EVENTARGUMENT"] = Argument;
            for (int i = 0; i < Fields.Length; i += 2)
                Form[Fields[i]] = Fields[i + 1];
            using (WebClient Client = new WebClient())
                return Encoding.UTF8.GetString(Client.UploadValues(_Url, Form));
        }

        /// <summary>Clicks the tree node at Path, such as "0" or "0_1".</summary>
        public void Click(string Path)
        {
            Html = Post(TreeId, "sel|" + Path);
        }

        /// <summary>Expands a node that loads its children on demand; gives their names.</summary>
        public string[] Expand(string Path, string Value)
        {
            string Answer = Post("", "", "__CALLBACKID", TreeId, "__CALLBACKPARAM", Path + "|" + Value + "|||");
            int Bar = Answer.IndexOf('|');
            int Length = int.Parse(Answer.Substring(0, Bar));
            // As the browser does: the new event validation and the populated node go with the next post.
            _Carried["__EVENTVALIDATION"] = Answer.Substring(Bar + 1, Length);
            _Carried[TreeId.Replace('$', '_') + "_PopulatedStates"] = "|" + Path + "|";
            return Names(Answer.Substring(Bar + 1 + Length));
        }

        /// <summary>Presses Remove, Up, Down or Save, with Picked chosen in the list box.</summary>
        public void Press(string Button, string Picked = null)
        {
            string Name = Find("<input type=\"submit\" name=\"([^\"]*)\" value=\"" + Button + "\"");
            // As in a browser, a list box with nothing picked posts nothing.
            Html = Picked == null ? Post(Name, "") : Post(Name, "", Find("<select[^>]*name=\"([^\"]*)\""), Picked);
        }

        public string[] TreeNodes {
            get { return Names(Html); }
        }

        private static string[] Names(string Html)
        {
            return Regex.Matches(Html, "_txt\"[^>]*>([^<]*)</a>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>The list box's items as "id:name".</summary>
        public string[] Listed {
            get { return Regex.Matches(Html, "<option[^>]*value=\"([^\"]*)\">([^<]*)</option>").Cast<Match>().Select(m => m.Groups[1].Value + ":" + m.Groups[2].Value).ToArray(); }
        }

        public string TextBox {
            get { return Find("<input type=\"text\"(?: value=\"([^\"]*)\")?"); }
        }

        public string Stored {
            get { return Find("<span id=\"StoredValue\">([^<]*)</span>"); }
        }
    }
}
