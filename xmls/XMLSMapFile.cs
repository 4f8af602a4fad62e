/*
 * Reads and writes key/value pairs in a small XML map file, loading the whole document on every
 * call. SetKeyValue updates the matching add element or appends one, then saves the file.
 */
using System.Xml;

namespace XMLS
{
    /// <summary>
    /// 键值配置文件: &lt;map&gt;&lt;add key="..." value="..." /&gt;&lt;/map&gt;
    /// </summary>
    public static class XMLSMapFile
    {
        public static void SetKeyValue(string file, string key, string value)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlElement node = FindKey(doc, key);
            if (node == null)
            {
                node = doc.CreateElement("add");
                node.SetAttribute("key", key);
                doc.DocumentElement.AppendChild(node);
            }
            node.SetAttribute("value", value);
            doc.Save(file);
        }

        internal static string GetKeyValue(string file, string key)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlElement node = FindKey(doc, key);
            // An absent key gives null, while an add element without a value attribute gives an
            // empty string.
            return node == null ? null : node.GetAttribute("value");
        }

        private static XmlElement FindKey(XmlDocument doc, string key)
        {
            // Only direct add children of the root are searched, and the first match wins if a key
            // repeats.
            return (XmlElement)doc.DocumentElement.SelectSingleNode("add[@key='" + key + "']");
        }
    }
}
