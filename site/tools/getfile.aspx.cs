/*
 * Admin-only page that decrypts a source address and module name from the query string, downloads
 * the address to setup/<name>.zip, and on success shows the encoded name with a setup link.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Net;

using XMLS;

using System.IO;

public class tools_getfile:System.Web.UI.Page {
    protected HtmlGenericControl divBody;

    protected void Page_Load(object sender , EventArgs e) {
        // Callers without an adminSession entry are redirected before anything is decrypted or
        // downloaded.
        if ( Session["adminSession"] == null ) {
            Response.Redirect("default.aspx");
            Response.End();
        }
        String url = XMLSSecurity.DecryptDES(Request.QueryString.Get("url") , "KEY_HERE");
        String file = XMLSSecurity.DecryptDES(Request.QueryString.Get("name") , "KEY_HERE");
        if ( Download(url , file) ) {
            divBody.InnerHtml = string.Format("模块[{0}]接收成功,<a href=\"setup/default.aspx\">点此进入安装</a>" , HttpUtility.HtmlEncode(file));
        }
    }

    public bool Download(string URL , string FileName) {
        WebClient Client = new WebClient();
        // Names with characters invalid in file names are rejected, so they cannot add path
        // separators to the save path.
        if ( FileName != null && FileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ) {
            return false;
        }
        String fileSave = XMLSFile.GetMapPath("/setup/" + FileName + ".zip");
        if ( !Directory.Exists(XMLSFile.GetMapPath("setup")) ) {
            Directory.CreateDirectory(XMLSFile.GetMapPath("setup"));
        }
        try {
            // An address WebRequest cannot parse makes Create throw, returning false before
            // downloading.
            WebRequest.Create(URL);
        } catch {
            return false;
        }
        try {
            // Any download failure returns false, leaving divBody unchanged.
            Client.DownloadFile(URL , fileSave);
        } catch {
            return false;
        }
        return true;
    }
}
