/*
 * Logs an admin out when the page loads by clearing the adminSession entry, then sends the browser
 * to default.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class tools_exit : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected void Page_Load(object sender, EventArgs e) {
        // Only this entry is cleared, so other session data stays in place.
        Session["adminSession"] = null;
        // This relative URL resolves against the tools folder.
        Response.Redirect("default.aspx");
    }
}
