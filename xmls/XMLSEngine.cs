// A plain stand-in for the XMLS page engine, which is not rebuilt here: Write() sends the module's
// page file to the response as it is.
using System.Web;

namespace XMLS
{
    public class XMLSEngine
    {
        private readonly string shell;
        private readonly string xml;

        public XMLSEngine(string shell, string xml)
        {
            this.shell = shell;
            this.xml = xml;
        }

        public void Write()
        {
            HttpContext.Current.Response.WriteFile(XMLSFile.GetShellFilePath(shell, xml));
        }
    }
}
