/*
 * Lets an admin-session user unpack a setup package into a new module directory. On first load the
 * package name comes from the query string; it is shown encoded, kept in a hidden field, and its
 * last four characters are dropped to suggest a module name. On click, both names are checked, the
 * target directory must not exist, and the package under setup/ is unzipped there before
 * redirecting to the shell page.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using XMLS;

public class tools_setup_apply : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divErr;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSetup;

    protected global::System.Web.UI.HtmlControls.HtmlInputText shell;

    protected global::System.Web.UI.WebControls.HiddenField response_setup;

    protected global::System.Web.UI.WebControls.Button Button1;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Without an admin session the request is redirected to the parent default page and ended.
        if (Session["adminSession"] == null)
        {
            Response.Redirect("../default.aspx");
            Response.End();
        }
        if (!IsPostBack)
        {
            string setup = Request.QueryString["setup"];
            if (string.IsNullOrEmpty(setup))
            {
                Button1.Enabled = false;
            }
            divSetup.InnerHtml = HttpUtility.HtmlEncode(setup);
            response_setup.Value = setup;
            if (setup != null && setup.Length >= 4)
            {
                // For example, "blog.zip" suggests "blog"; names under four characters leave the
                // box empty.
                shell.Value = setup.Substring(0, setup.Length - 4);
            }
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (shell.Value == string.Empty)
        {   //模块名称不能为空
            divErr.InnerHtml = "模块名称不能为空!";
            return;
        }
        // Both values come back from the client, so each is checked before being joined into a
        // path.
        if (!IsPlainName(shell.Value))
        {
            divErr.InnerHtml = "模块名称无效!";
            return;
        }
        if (!IsPlainName(response_setup.Value))
        {
            divErr.InnerHtml = "安装包名称无效!";
            return;
        }
        // An existing directory with this name blocks the install.
        if (Directory.Exists(XMLSFile.GetMapPath(XMLSGlobal.Directory + "/" + shell.Value)))
        {   //模块名称已经存在
            divErr.InnerHtml = "当前模块名称已被使用!";
            return;
        }
        UnZipClass.UnZip(XMLSFile.GetMapPath("setup/" + response_setup.Value), XMLSFile.GetMapPath(XMLSGlobal.Directory + "/" + shell.Value), string.Empty);
        Response.Redirect("../shell/default.aspx");
    }

    private static bool IsPlainName(string name)
    {
        // Rejects empty names, invalid file-name characters such as path separators, and names
        // made only of dots and spaces, such as "..".
        return !string.IsNullOrEmpty(name)
            && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
            && name.Trim('.', ' ').Length > 0;
    }
}
