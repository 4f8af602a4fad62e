/*
 * Builds an admin status panel listing the system and startup directories, product version and the
 * bin/xmls.dll file version, restarting the system when the restart flag is set and redirecting
 * visitors without an admin session.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

public class tools_system : System.Web.UI.Page
{
    protected HtmlGenericControl divBody;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Only presence is checked; any non-null session value passes.
        if (Session["adminSession"] == null)
        {
            Response.Redirect("default.aspx");
            Response.End();
            return;
        }
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("<b>系统目录:</b>{0}<br/>", XMLS.XMLSGlobal.Directory);
        sb.AppendFormat("<b>起动目录:</b>{0}<br/>", XMLS.XMLSGlobal.StartShell);
        System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(XMLS.XMLSFile.GetMapPath("bin/xmls.dll"));
        // Product version is a fixed string, not taken from versionInfo.
        sb.AppendFormat("<b>产品版本:</b>{0}<br/>", "2.0");
        sb.AppendFormat("<b>XMLS文件版本:</b>{0}<br/>", versionInfo.FileVersion);
        // Any other value, including none, shows a restart link instead.
        if (Request.QueryString["restart"] == "1")
        {
            XMLS.XMLSGlobal.Restart();
            sb.AppendFormat("<b>重启成功</b>");
        }
        else
        {
            sb.AppendFormat("<b><a href=\"System.aspx?restart=1\" style=\"color:red\">重启系统</a></b>");
        }
        divBody.InnerHtml = sb.ToString();
    }
}
