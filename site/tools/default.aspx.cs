/*
 * Guards the tools area with one shared password. The page shows either the login box or the
 * management links, depending on whether the session holds the admin flag. A matching password
 * sets that flag and reloads the page.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public class tools_default : System.Web.UI.Page
{
    protected HtmlGenericControl divLogin;
    protected HtmlGenericControl divErr;
    protected TextBox password;
    protected Button Button1;
    protected HtmlGenericControl divBody;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        //未登录时显示登录框, 已登录时显示管理链接
        divLogin.Visible = Session["adminSession"] == null;
        divBody.Visible = !divLogin.Visible;
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        //管理密码在 web.config 的 appSettings 中
        if (password.Text == ConfigurationManager.AppSettings["AdminPassword"])
        {
            Session["adminSession"] = true;
            Response.Redirect("default.aspx");
        }
        // This is reached only on a wrong password, because Redirect with a single argument ends
        // the request before this line.
        divErr.InnerHtml = "密码错误!";
    }
}
