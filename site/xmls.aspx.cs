using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

using XMLS;

/// <summary>
/// IRequiresSessionState gives this page read-write session access.
/// </summary>
public class XmlsPage : Page, IRequiresSessionState {
    protected void Page_Load(object sender, EventArgs e) {
        string xml = Request.QueryString[XMLSGlobal.QueryXmls];

        // A missing or empty query value falls back to the manage index.
        if(string.IsNullOrEmpty(xml))
            xml = "manage/index.xmls";

        XMLSEngine engine = new XMLSEngine(XMLSGlobal.StartShell, xml);
        engine.Write();
    }
}
