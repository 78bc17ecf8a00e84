// Stands in for the vendor's online update server, which UpdateHelper.CheckForUpdate asks and
// the UpdateInstaller downloads from. It listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace Solrilor.Stubs.UpdateServer
{
    /// <summary>
    /// Answers the update check and serves the package files of a folder. The folder holds one
    /// PRODUCT.json per product, e.g. {"Version":"2.1.0.0","Notes":"...","File":"Setup_2.1.exe"},
    /// and the files it names.
    /// POST / with the form fields Produt, CurrentVersion, Is64Bit, UpdateType and DevelopmentType
    /// gets {"DownloadUrl","Notes","Version","Response"}: the download URL is set only when the
    /// product's version is newer than CurrentVersion. GET /files/NAME returns the file NAME.
    /// </summary>
    public class UpdateServerHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private readonly string _baseUrl;
        private Thread _thread;

        public UpdateServerHost(int port, string folder)
        {
            _folder = folder;
            _baseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(_baseUrl);
        }

        public string BaseUrl
        {
            get { return _baseUrl; }
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "UpdateServer" };
            _thread.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "GET" && path.StartsWith("/files/"))
            {
                string file = Path.Combine(_folder, Path.GetFileName(Uri.UnescapeDataString(path.Substring("/files/".Length))));
                if (!File.Exists(file))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                byte[] data = File.ReadAllBytes(file);
                context.Response.ContentType = "application/octet-stream";
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                return;
            }
            if (request.HttpMethod != "POST")
            {
                context.Response.StatusCode = 405;
                return;
            }

            NameValueCollection form;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                form = HttpUtility.ParseQueryString(reader.ReadToEnd());
            string reply = new JavaScriptSerializer().Serialize(Answer(form["Produt"], form["CurrentVersion"]));
            Console.WriteLine("{0} {1} -> {2}", form["Produt"], form["CurrentVersion"], reply);
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private Dictionary<string, string> Answer(string product, string currentVersion)
        {
            var answer = new Dictionary<string, string> { { "DownloadUrl", "" }, { "Notes", "" }, { "Version", currentVersion ?? "0.0" }, { "Response", "" } };
            string file = Path.Combine(_folder, Path.GetFileName(product ?? "") + ".json");
            if (string.IsNullOrEmpty(product) || !File.Exists(file))
            {
                answer["Response"] = "Unknown product";
                return answer;
            }

            var package = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
            Version newest = Version.Parse((string)package["Version"]);
            Version current;
            answer["Version"] = newest.ToString();
            answer["Notes"] = package.ContainsKey("Notes") ? (string)package["Notes"] : "";
            if (Version.TryParse(currentVersion, out current) && newest <= current)
            {
                answer["Response"] = "No update available";
                return answer;
            }
            answer["DownloadUrl"] = _baseUrl + "files/" + Uri.EscapeDataString((string)package["File"]);
            answer["Response"] = "Update available";
            return answer;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
