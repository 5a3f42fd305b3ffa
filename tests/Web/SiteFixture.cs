using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Tests.Web
{
    /// <summary>
    /// The web console started as the README starts it (start-web.sh), on a copy of the site root
    /// with its own database file, on a free loopback port.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        readonly string root = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
        int port = FreePort();
        int fcgiPort = FreePort();

        public string Site => Path.Combine(root, "web");
        public string BaseUrl => "http://127.0.0.1:" + port + "/";

        public SiteFixture()
        {
            Copy(Path.Combine(Repo, "web"), Site);
            File.Delete(Path.Combine(Site, "App_Data", "ralvorix.sdf"));
            // Another process may take a free port before the site binds it, and then another server answers:
            // the site is started again on other ports until its own marker file comes back.
            File.WriteAllText(Path.Combine(Site, "fixture.txt"), root);
            for (int tries = 1; ; tries++)
            {
                Start();
                if (Answer("fixture.txt") == root || tries == 5)
                    break;
                Stop();
                port = FreePort();
                fcgiPort = FreePort();
            }
        }

        string Answer(string path)
        {
            using (var client = NewClient())
            {
                try { return client.GetStringAsync(BaseUrl + path).Result; }
                catch (AggregateException) { return null; }
            }
        }

        /// <summary>Adds DOMAIN\user with this password (and its Windows groups, comma between) to the sign-in stand-in's accounts file.</summary>
        public void AddAccount(string account, string password, string groups = null)
        {
            using (var sha = SHA256.Create())
                File.AppendAllText(Path.Combine(Site, "App_Data", "accounts.txt"), account + ":" +
                    BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "") + (groups == null ? "" : ":" + groups) + "\n");
        }

        /// <summary>The first value of a query on the site's database, its values given as @p0, @p1, … in order.</summary>
        public object Scalar(string sql, params object[] values)
        {
            using (var conn = new SqlCeConnection("Data Source=" + Path.Combine(Site, "App_Data", "ralvorix.sdf")))
            {
                conn.Open();
                using (var cmd = new SqlCeCommand(sql, conn))
                {
                    for (int i = 0; i < values.Length; i++)
                        cmd.Parameters.AddWithValue("@p" + i, values[i]);
                    return cmd.ExecuteScalar();
                }
            }
        }

        public void Start() => Run("start-web.sh");
        public void Stop() => Run("stop-web.sh");

        /// <summary>Posts the sign-in form as a browser does; returns the answer and the session's client.</summary>
        public HttpResponseMessage SignIn(HttpClient client, string domain, string user, string password)
        {
            string form = client.GetStringAsync(BaseUrl + "login.aspx").Result;
            var fields = new Dictionary<string, string> { { "Domain", domain }, { "UserName", user }, { "Password", password }, { "SignIn", "Sign in" } };
            foreach (Match m in Regex.Matches(form, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                fields[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            return client.PostAsync(BaseUrl + "login.aspx", new FormUrlEncodedContent(fields)).Result;
        }

        /// <summary>
        /// A new client signed in as the built-in admin (..\Unauthenticated, the new database's administrator),
        /// whose line the first call adds to the accounts file, as the README says (in the Windows group LAB\Admins).
        /// </summary>
        public HttpClient Administrator()
        {
            lock (this)
            {
                if (!adminMade)
                {
                    AddAccount("..\\Unauthenticated", "admin-pw", "LAB\\Admins");
                    adminMade = true;
                }
            }
            var client = NewClient();
            if (SignIn(client, "..", "Unauthenticated", "admin-pw").StatusCode != HttpStatusCode.Found)
                throw new InvalidOperationException("The built-in admin's sign-in was refused.");
            return client;
        }

        bool adminMade;

        public HttpClient NewClient() =>
            new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(2) };

        public void Dispose()
        {
            Stop();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        void Run(string script)
        {
            var psi = new ProcessStartInfo("bash", Path.Combine(Repo, script)) { UseShellExecute = false };
            psi.EnvironmentVariables["SITE_ROOT"] = Site;
            psi.EnvironmentVariables["PORT"] = port.ToString();
            psi.EnvironmentVariables["FCGI_PORT"] = fcgiPort.ToString();
            psi.EnvironmentVariables["STATE_DIR"] = Path.Combine(root, ".run");
            using (var p = Process.Start(psi))
                p.WaitForExit();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static void Copy(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                if (!file.Contains("App_Data" + Path.DirectorySeparatorChar) || file.EndsWith("schema.sql"))
                    File.Copy(file, file.Replace(from, to));
        }
    }
}
