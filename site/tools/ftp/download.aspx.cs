/*
 * Sends a file named in the query string to a signed-in admin as a download, or replies 404 when
 * no such file exists.
 */
using System;
using System.IO;

public partial class manage_download : System.Web.UI.Page {
	protected void Page_Load(Object sender, EventArgs e) {
		// Without an admin session, the request is redirected and ended before any file lookup.
		if (Session["adminSession"] == null) {
			Response.Redirect("../default.aspx");
			Response.End();
		}

		string path = Request.QueryString["file"];

		if (File.Exists(path)) {
			Response.AppendHeader("Content-Type", "application/octet-stream");
			Response.AppendHeader("Content-Disposition", "attachment; filename=" + Server.UrlEncode(Path.GetFileName(path)));
			// False streams the file without first loading it into memory.
			Response.WriteFile(path, false);
		} else {
			Response.Status = "404 File Not Found";
			Response.StatusCode = 404;
			Response.StatusDescription = "File Not Found";
			Response.Write("File Not Found");
		}
	}
}
