/*
 * Talks to a device through HTTP GET requests. Write turns a "key:value;" message into a query
 * string on the /plc path and stores the response body. The next ReadValue hands that stored body
 * back once instead of sending a request, and with nothing stored it fetches the address root.
 * Both calls wait on the cancellation token of Context.Worker, so Context has to be set before
 * either is used; ConnectionController does this.
 */
using Solrilor.FormulaInterface;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
namespace Solrilor.FormulaEditor.FormulaFunctions
{
    public class NetworkCommunication : ICommunication, IDisposable
    {
        private HttpClient _client = new HttpClient();
        private string _address;
        private string _cachedValue;
        private IIpContext _context;
        public NetworkCommunication(string address,
            Dictionary<string, object> connectionParameters)
        {
            _address = address;
            // Only a double, read as seconds, or a TimeSpan sets the timeout; any other value type
            // is ignored. When the dictionary comes from PlcFunctions.Open, the key match ignores
            // case.
            if (connectionParameters.ContainsKey("timeout"))
            {
                var timeout = connectionParameters["timeout"];
                if (timeout is double)
                {
                    _client.Timeout = TimeSpan.FromSeconds(Convert.ToDouble(timeout));
                }
                else if (timeout is TimeSpan)
                {
                    _client.Timeout = (TimeSpan)timeout;
                }
            }
        }
        /// <summary>
        /// No request is made to check the device, so PlcFunctions.Open reports success for any
        /// network address.
        /// </summary>
        public bool ValidConnection
        {
            get
            {
                return true;
            }
        }

        public IIpContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        public string ReadValue()
        {
            // The body stored by Write is returned a single time and then cleared, so a second
            // ReadValue sends a fresh request.
            if (_cachedValue != null)
            {
                string cacheValue = _cachedValue;
                _cachedValue = null;
                return cacheValue;
            }

            string url = string.Format("http://{0}", _address);
            var task = _client.GetAsync(url, Context.Worker.TokenSource.Token);
            task.Wait(Context.Worker.TokenSource.Token);
            if (task.IsCompleted)
            {
                var readString = task.Result.Content.ReadAsStringAsync();
                readString.Wait(Context.Worker.TokenSource.Token);
                return readString.Result;
            }
            return null;
        }

        public void Write(string message)
        {
            string[] splitted = message.Split(';');
            StringBuilder query = new StringBuilder();


            // Example: "PN:5;TP:3;" splits into "PN:5", "TP:3" and a trailing empty item. The
            // empty item is skipped and "&" goes before the second item, giving "PN=5&TP=3". Every
            // non-empty item needs a colon, because pairs[1] is read.
            for (int i = 0; i < splitted.Length; i++)
            {
                string item = splitted[i];
                if (!String.IsNullOrEmpty(item))
                {
                    if (i != 0 && i < splitted.Length - 1)
                    {
                        query.Append("&");
                    }
                    string[] pairs = item.Split(':');
                    query.AppendFormat("{0}={1}", pairs[0], pairs[1]);
                }
            }

            string url = string.Format("http://{0}/plc?{1}", _address, query.ToString());
            var task = _client.GetAsync(url, Context.Worker.TokenSource.Token);
            task.Wait(Context.Worker.TokenSource.Token);
            if (task.IsCompleted)
            {
                var readString = task.Result.Content.ReadAsStringAsync();
                readString.Wait(Context.Worker.TokenSource.Token);
                _cachedValue = readString.Result;
            }
            else
            {
                // When the request did not complete, an empty string is stored, so the next
                // ReadValue returns "" instead of sending a request.
                _cachedValue = "";
            }

        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
