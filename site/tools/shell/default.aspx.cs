/*
 * For a signed-in admin, lists each folder in the configured module directory as a table row
 * linking to apply.aspx with the folder name. A session without the flag set by the tools login
 * page is sent back to that page instead.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using XMLS;

public class manage_default : System.Web.UI.Page
{
    protected HtmlGenericControl divBody;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["adminSession"] == null)
        {
            Response.Redirect("../default.aspx");
            Response.End();
        }
        //模块目录下的每个文件夹是一个模块
        DirectoryInfo di = new DirectoryInfo(XMLSFile.GetMapPath(XMLSGlobal.Directory));
        StringBuilder sb = new StringBuilder("<table cellpadding=\"4\"><tr><th>模块</th><th></th></tr>");
        foreach (DirectoryInfo dir in di.GetDirectories())
        {
            // The name is HTML-encoded for display and URL-encoded for the query value, so a
            // folder named "a b" links to shell=a+b.
            sb.AppendFormat("<tr><td>{0}</td><td><a href=\"apply.aspx?shell={1}\">启用</a></td></tr>", HttpUtility.HtmlEncode(dir.Name), HttpUtility.UrlEncode(dir.Name));
        }
        sb.Append("</table>");
        divBody.InnerHtml = sb.ToString();
    }
}
