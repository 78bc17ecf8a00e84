using System;
using System.Text;
using System.Windows;
using System.Web.Configuration;
using System.Net;
using System.Collections.Specialized;
using System.Web.Script.Serialization;

namespace Solrilor.Utils
{
    public class UpdateHelper
    {
        /// <summary>
        /// Posts the product, version, bitness, update type and development type as form fields and
        /// expects a JSON UpdateInfo back. Returns true when the server's version is newer than
        /// currentVersion. On any failure it returns false, sets error, puts the
        /// exception message in response and sets lastVersion to 0.0. A server version that
        /// Version.Parse rejects also takes that path.
        /// </summary>
        public static bool CheckForUpdate(string url, string product, bool is64Bit,UpdateType updateType, string developmentType, Version currentVersion, out string downloadUrl, out string notes, out bool error, out string response, out Version lastVersion)
        {
            WebClient client = new WebClient();
            try
            {
                var parameters = new NameValueCollection();
                parameters["Produt"] = product;
                string version = currentVersion.ToString();
                parameters["CurrentVersion"] = version;
                parameters["Is64Bit"] = is64Bit.ToString();
                parameters["UpdateType"] = updateType.ToString();
                parameters["DevelopmentType"] = developmentType;
                Byte[] response1 = client.UploadValues(url, "POST", parameters);
                string jsonresponse = System.Text.Encoding.UTF8.GetString(response1);

                UpdateInfo updateInfo = new JavaScriptSerializer().Deserialize<UpdateInfo>(jsonresponse);

                downloadUrl = updateInfo.DownloadUrl;

                notes = updateInfo.Notes;

                error = false;

                response = updateInfo.Response;
                lastVersion = Version.Parse(updateInfo.Version);

                return lastVersion > currentVersion;
            }
            catch (Exception ex)
            {
                downloadUrl = "";
                notes = "";
                error = true;
                response = ex.Message;
                lastVersion = new Version();

                return false;
            }
            finally
            {
                client.Dispose();
            }
        }
    }

    /// <summary>
    /// Field names must match the JSON keys in the server's reply.
    /// </summary>
    public class UpdateInfo
    {
        public string DownloadUrl;
        public string Notes;
        public string Version;
        public string Response;
    }
}
