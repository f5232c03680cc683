namespace FLU {
    public static class XmlUtility {
        /// <summary>
        /// The text between &lt;tag&gt; and &lt;/tag&gt;, trimmed; null when the tag is absent.
        /// </summary>
        public static string getXMLTagContents(string xml, string tag) {
            if (xml == null || tag == null) {
                return null;
            }
            string open = "<" + tag + ">";
            int start = xml.IndexOf(open);
            if (start < 0) {
                return null;
            }
            start += open.Length;
            int end = xml.IndexOf("</" + tag + ">", start);
            if (end < 0) {
                return null;
            }
            return xml.Substring(start, end - start).Trim();
        }
    }
}
