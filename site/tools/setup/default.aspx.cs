/*
 * Admin page that lists the .zip packages found under the mapped setup folder as an HTML table
 * with install and download links, and accepts a .zip upload. Page_Load sends visitors without an
 * admin session back to the parent page and builds the table only on a first request.
 * Button1_Click saves the upload and then redirects to the page itself, so the list is rebuilt on
 * the next load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using XMLS;
using System.Text;

public partial class tools_setup_default : System.Web.UI.Page
{
    protected HtmlGenericControl divBody;
    protected FileUpload FileUpload1;
    protected Button Button1;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["adminSession"] == null)
        {
            Response.Redirect("../default.aspx");
            // Stops the rest of Page_Load from running for visitors without a session.
            Response.End();
        }
        if (!IsPostBack)
        {
            //绑定安装包信息
            DirectoryInfo dirs = new DirectoryInfo(XMLSFile.GetMapPath("/setup/"));
            StringBuilder sbHtml = new StringBuilder();
            sbHtml.Append("<table id=\"tablelist\" width=\"100%\" border=\"0\" align=\"center\" cellpadding=\"4\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" style=\"border-color:#cccccc;border-width:1px 1px 1px 1px;border-style:solid;\"><tr style=\"text-align:left;color:#003366;background-color:#F0F1F5;font-weight:bold;height:25px;\">" +
                "    <td style=\"width:5%;padding-left:4px;\"><img src=\"../images/7.png\"/></td>");
            sbHtml.Append("<th>安装包</th><th></th><th></th></tr>");
            foreach (FileSystemInfo info in dirs.GetFileSystemInfos())
            {
                // The match is case-sensitive, so "PACK.ZIP" is not listed.
                if (info.Name.EndsWith(".zip"))
                {
                    sbHtml.Append("<tr height=\"25\"><td><img src=\"../images/8.png\"/></td>");
                    // Drops the four-character ".zip" suffix for display, e.g. "pack.zip" shows as
                    // "pack".
                    sbHtml.AppendFormat("<td>{0}</td>", info.Name.Substring(0, info.Name.Length - 4));
                    sbHtml.AppendFormat("<td><a href=\"apply.aspx?setup={0}\"><img src=\"../images/72.png\" width=\"16\" height=\"16\" border=\"0\" align=\"absmiddle\" /> 安装</a>", HttpUtility.UrlEncode(info.Name));
                    sbHtml.AppendFormat("<td><a href=\"../ftp/download.aspx?file={0}\" target=\"_blank\"><img src=\"../images/9.png\" height=\"16\" width=\"16\" align=\"absmiddle\" border=\"0\"/>下载</a></td>", HttpUtility.UrlEncode(info.FullName));
                }
            }
            sbHtml.Append("</table>");
            divBody.InnerHtml = sbHtml.ToString();
        }

    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (FileUpload1.HasFile && FileUpload1.FileName.EndsWith(".zip"))
        {
            FileUpload1.SaveAs(XMLSFile.GetMapPath("setup/" + FileUpload1.FileName));
        }
        // This redirect runs even when nothing was saved, and the new request is not a postback,
        // so the table is rebuilt.
        Response.Redirect("default.aspx");
    }
}
