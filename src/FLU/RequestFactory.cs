using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace FLU {
    public class RequestFactory {
        public string host;
        public int port;
        /// <summary>
        /// Defaults to false, which gives http; set it before BuildRequest to get https.
        /// </summary>
        public bool useSSL;

        public RequestFactory(string host) {
            this.host = host;
            this.port = 80;
        }
        public RequestFactory(string host, int port) {
            this.host = host;
            this.port = port;
        }

        public string BuildRequest(string path, Dictionary<string,string> parameters) {
            StringBuilder sb = new StringBuilder();
            if (useSSL) {
                sb.Append("https://");
            } else {
                sb.Append("http://");
            }
            sb.Append(host);
            // Port 80 is the only port left out of the URL, whichever scheme is chosen.
            if (port != 80) {
                sb.Append(":"+port);
            }
            sb.Append(path);
            bool firstParameter = true;
            // The first pair gets '?' and the rest get '&', in dictionary order. For example, host
            // 'h', port 8080, path '/p' and pairs a=1, b=2 give 'h:8080/p?a=1&b=2' after the
            // scheme. An empty dictionary adds no query.
            foreach (KeyValuePair<string,string> parameter in parameters) {
                string delim = "&";
                if (firstParameter) {
                    delim = "?";
                    firstParameter = false;
                }
                sb.Append(delim + WWW.EscapeURL(parameter.Key) + "=" + WWW.EscapeURL(parameter.Value));
            }
            return sb.ToString();
        }
    }
}
