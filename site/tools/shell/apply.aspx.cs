/*
 * Lets a signed-in administrator switch the site to a named shell and choose its database
 * connections. Page_Load scans the shell's data folder for config files named like
 * news.demo.access.config (connection name, label, type, suffix) and renders one picker per
 * connection name. It also stores the shell in a hidden field, which Button1_Click reads back, so
 * the page must be loaded before the button works. On submit, Access choices may copy the database
 * file into the site, while SQL Server choices run the file's script against a server entered in
 * the form. Each choice is recorded in the connection table, then startShell is set and the
 * application restarts.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Text;
using XMLS;


public class manage_apply : System.Web.UI.Page
{
    protected HtmlGenericControl divShell;
    protected Literal Literal1;
    /// <summary>
    /// Only enabled for Access types; when checked, the chosen Access file is copied into the
    /// site's data folder.
    /// </summary>
    protected CheckBox copy;
    /// <summary>
    /// Passed as the overwrite flag to File.Copy, so with it unchecked an existing target file
    /// makes the copy throw.
    /// </summary>
    protected CheckBox over;
    protected HiddenField response_config;
    protected Button Button1;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Without an admin session the page redirects, and Response.End stops any further
        // processing.
        if (Session["adminSession"] == null)
        {
            Response.Redirect("../default.aspx");
            Response.End();
        }
        string shell = Request.QueryString["shell"];// default
        if (string.IsNullOrEmpty(shell))
        {
            shell = "default";
        }
        // Encoded because the value comes from the query string and is written as HTML.
        this.divShell.InnerHtml = HttpUtility.HtmlEncode(shell);
        string dbtype = Request.QueryString["dbtype"];
        // The type select navigates by GET rather than posting back, so this branch runs again
        // whenever a type is chosen. A postback with no dbtype in the query skips the rebuild.
        if (!IsPostBack || !string.IsNullOrEmpty(dbtype))
        {
            ArrayList list = BuildDbTypeList(shell);
            if (list.Count > 0)
            {
                StringBuilder options = new StringBuilder();
                // The shell is URL-encoded because it is placed into the reload URL.
                options.AppendFormat("<tr><th align=\"right\">当前可用的数据库类型</th><td style=\"color:red\"><select name=\"dbtype\" onchange=\"window.location='apply.aspx?shell={0}&dbtype='+this.value\">", HttpUtility.UrlEncode(shell));
                for (int i = 0; i < list.Count; i++)
                {
                    // Only the option equal to the requested type is marked selected. With no type
                    // requested, none is, so the browser shows the first option, which matches the
                    // default chosen below.
                    if (dbtype != list[i].ToString())
                    {
                        options.AppendFormat("<option value=\"{0}\">{0}</option>", list[i]);
                    }
                    else
                    {
                        options.AppendFormat("<option value=\"{0}\" selected=\"selected\">{0}</option>", list[i]);
                    }
                }
                options.Append("</select><td></tr>");
                if (string.IsNullOrEmpty(dbtype))
                {
                    dbtype = list[0].ToString();
                }

                // Only the Access branch of Button1_Click copies a file, so the copy and overwrite
                // boxes are enabled only for types ending in access.
                if (dbtype.EndsWith("access"))
                {
                    copy.Enabled = true;
                    over.Enabled = true;
                }
                else
                {
                    copy.Enabled = false;
                    over.Enabled = false;
                }

                // For example, access becomes access.config, the suffix BuildDbConnectionList
                // filters on.
                dbtype = dbtype + ".config";
                options.Append(BuildDbConnectionList(shell, dbtype));
                Literal1.Text = options.ToString();
            }
            // Button1_Click takes the shell from this field, not from the query string.
            response_config.Value = shell;
        }
    }
    /// <summary>
    /// Returns the distinct names[2] values of files ending in .access.config or .mssql.config, in
    /// directory order. For example, news.demo.mssql.config splits into four parts, giving mssql.
    /// </summary>
    protected ArrayList BuildDbTypeList(string shell)
    {
        DirectoryInfo dicInfo = new DirectoryInfo(XMLSFile.GetShellFilePath(shell, "data"));
        ArrayList list = new ArrayList();
        string name;
        foreach (System.IO.FileSystemInfo i in dicInfo.GetFileSystemInfos())
        {
            if (i is System.IO.FileInfo)
            {
                if (i.Name.EndsWith(".access.config") || i.Name.EndsWith(".mssql.config"))
                {
                    string[] names = i.Name.Split('.');
                    if (names.Length > 2)
                    {
                        name = names[2];
                        if (!list.Contains(name))
                        {
                            list.Add(name);
                        }
                    }
                }
            }
        }
        return list;
    }
    /// <summary>
    /// Groups files ending in type by their first segment and renders one select per group. Each
    /// option's value is the full file name and its text is the second segment, so
    /// news.demo.mssql.config and news.live.mssql.config both appear under news.
    /// </summary>
    protected string BuildDbConnectionList(string shell, string type)
    {
        DirectoryInfo dicInfo = new DirectoryInfo(XMLSFile.GetShellFilePath(shell, "data"));
        StringBuilder html = new StringBuilder();

        Hashtable ht = new Hashtable();
        string name;
        ArrayList list;
        foreach (System.IO.FileSystemInfo i in dicInfo.GetFileSystemInfos())
        {
            if (i is System.IO.FileInfo && i.Name.EndsWith(type))
            {
                name = i.Name.Split('.')[0];
                if (ht.ContainsKey(name))
                {
                    list = (ArrayList)ht[name];
                    list.Add(i.Name);
                }
                else
                {
                    list = new ArrayList();
                    list.Add(i.Name);
                    ht[name] = list;
                }
            }
        }
        foreach (System.Collections.DictionaryEntry d in ht)
        {
            // The connection_ prefix must match the field name Button1_Click reads back.
            html.AppendFormat("<tr><th align=\"right\" valign=\"_top\">[<span style=\"color:blue\">{0}</span>]连接数据库</th><td><select name=\"connection_{0}\"/>", d.Key);
            bool showSql = false;
            list = (ArrayList)d.Value;
            for (int i = 0; i < list.Count; i++)
            {
                string[] names = list[i].ToString().Split('.');
                html.AppendFormat("<option value=\"{0}\">{1}</option>", list[i], names[1]);
                // If any file in a group is mssql, the credential inputs are appended once after
                // that group's select.
                if (names[2] == "mssql")
                {
                    showSql = true;
                }
            }
            if (showSql)
            {
                html.Append("</select>");
                html.Append(GetConnectionForm(d.Key.ToString()));
                html.Append("</td></tr>");
            }
            else
            {
                html.Append("</select></td></tr>");
            }
        }

        return html.ToString();
    }
    /// <summary>
    /// Keeps the first matching file per connection name. Button1_Click uses only the keys, to know
    /// which connection_ fields to read.
    /// </summary>
    protected Hashtable GetDbConnection(string shell, string type)
    {
        DirectoryInfo dicInfo = new DirectoryInfo(XMLSFile.GetShellFilePath(shell, "data"));

        Hashtable ht = new Hashtable();
        string name;
        foreach (System.IO.FileSystemInfo i in dicInfo.GetFileSystemInfos())
        {
            if (i is System.IO.FileInfo && i.Name.EndsWith(type))
            {
                name = i.Name.Split('.')[0];
                if (!ht.ContainsKey(name))
                {
                    ht[name] = i.Name;
                }
            }
        }

        return ht;
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        string shell = response_config.Value;
        // The shell is joined into file paths. A value that is empty, contains a separator or
        // other invalid character, or is only dots makes the click do nothing.
        if (!IsPlainFileName(shell))
        {
            return;
        }
        string dbtype = Request.Form["dbtype"];
        string xmlpath = XMLSFile.GetShellFilePath(shell, "data/connection.table.config");
        // Loaded once, edited in the loop and saved once after it. If anything in the loop throws,
        // nothing is saved.
        DataTable connectionTable = XMLSXmlTable.LoadXmlTable(xmlpath);
        Hashtable ht = GetDbConnection(shell, dbtype + ".config");
        string val;
        string connectionString;
        string[] names;
        string filepath;
        foreach (System.Collections.DictionaryEntry d in ht)
        {
            // The posted file name is also joined into paths, so it gets the same check. A missing
            // or rejected value skips that connection and leaves its row unchanged.
            val = Request.Form["connection_" + d.Key.ToString()];
            if (!IsPlainFileName(val))
            {
                continue;
            }
            // For news.demo.access.config, names[0] is news (the row key) and names[2] is access
            // (the branch).
            names = val.Split('.');

            switch (names[2])
            {
                case "access":
                    if (copy.Checked)
                    {
                        // Copies from the shell's data folder to the site's data folder, so the
                        // connection string can then point at /data/.
                        System.IO.File.Copy(XMLSFile.GetShellFilePath(shell, "data/" + val), XMLSFile.GetMapPath("data/" + val), over.Checked);
                        connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/data/" + val;
                    }
                    else
                    {
                        // Without a copy, the Data Source is the bare file name.
                        connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + val;
                    }
                    UpdateConnectionString(connectionTable, names[0], connectionString, "System.Data.OleDb");
                    break;
                case "mssql":
                    filepath = XMLSFile.GetShellFilePath(shell, "data/" + val);
                    string sqlText;
                    // The script is read from the chosen file and executed with credentials from
                    // the form before the row is recorded. If execution throws, the loop stops and
                    // the table is not saved.
                    XMLSFile.OpenTextFile(filepath, null, out sqlText);

                    connectionString = GetSqlConnectionString(names[0]);
                    XMLSMSSql mssql = new XMLSMSSql();
                    mssql.Connect = connectionString;
                    mssql.ExecuteNonQuery(sqlText);

                    UpdateConnectionString(connectionTable, names[0], connectionString, "System.Data.SqlClient");
                    break;
                default:
                    break;
            }
        }
        // Written back only after every connection has been processed.
        XMLSXmlTable.UpdateXmlTable(xmlpath, connectionTable);

        
        Button1.Text = "操作成功";
        Button1.Enabled = false;



        // startShell is recorded and then Restart is called last, after every file has been
        // written.
        XMLSMapFile.SetKeyValue(XMLSFile.GetMapPath("data/shell.map.config"), "startShell", shell);
        XMLSGlobal.Restart();
    }

    /// <summary>
    /// For example, .. trims to an empty string and fails; a/b contains an invalid file-name
    /// character and fails; news.demo.access.config passes.
    /// </summary>
    private static bool IsPlainFileName(string name)
    {
        return !string.IsNullOrEmpty(name)
            && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
            && name.Trim('.').Length > 0;
    }

    private void UpdateConnectionString(DataTable dt, string name, string connectionStrings, string providerName)
    {
        DataRow row;
        // Single quotes are doubled because the name sits inside a quoted DataTable.Select
        // literal, so O'Brien becomes 'O''Brien'.
        DataRow[] rows = dt.Select("connectionName='" + name.Replace("'", "''") + "'");
        // Adds a row when the connection name is new; otherwise the first match is overwritten, so
        // repeated applies do not duplicate rows.
        if (rows.Length == 0)
        {
            row = dt.NewRow();
            dt.Rows.Add(row);
        }
        else
        {
            row = rows[0];
        }
        row["connectionName"] = name;
        row["connectionStrings"] = connectionStrings;
        row["providerName"] = providerName;
    }
    /// <summary>
    /// The input names {name}_dbhost, _dbname, _dbuser and _dbpwd must match the keys
    /// GetSqlConnectionString reads.
    /// </summary>
    protected string GetConnectionForm(string name)
    {
        StringBuilder html = new StringBuilder();

        html.AppendFormat("<table width=\"300\" border=\"0\" cellpadding=\"4\" id=\"{0}_table\">", name);
        html.AppendFormat("<tr><td width=\"40%\" align=\"right\">数据库主机地址</td><td width=\"60%\"><input name=\"{0}_dbhost\" type=\"text\" id=\"_dbhost\" /></td></tr>", name);
        html.AppendFormat("<tr><td align=\"right\">数据库名称</td><td><input name=\"{0}_dbname\" type=\"text\" id=\"{0}_dbname\" /></td></tr>", name);
        html.AppendFormat("<tr><td align=\"right\">数据库用户名称</td><td><input name=\"{0}_dbuser\" type=\"text\" id=\"{0}_dbuser\" /></td></tr>", name);
        html.AppendFormat("<tr><td align=\"right\">数据库密码</td><td><input name=\"{0}_dbpwd\" type=\"text\" id=\"{0}_dbpwd\" /></td></tr>", name);
        html.Append("</table>");

        return html.ToString();
    }
    /// <summary>
    /// An absent form field is null, and string.Format renders null as empty, so missing values
    /// produce empty parts of the connection string.
    /// </summary>
    protected string GetSqlConnectionString(string name)
    {
        string dbHost = Request.Form[name + "_dbhost"];
        string dbName = Request.Form[name + "_dbname"];
        string dbUser = Request.Form[name + "_dbuser"];
        string dbPwd = Request.Form[name + "_dbpwd"];
        return string.Format("Data Source={0};Initial Catalog= {1};Persist Security Info=True;User ID={2};Password={3}", dbHost, dbName, dbUser, dbPwd);
    }

    /// <summary>
    /// config修改
    /// </summary>
    /// <param name="key">key</param>
    /// <param name="strvalue">value</param>
    public void SetWebConfigValue(string key, string strvalue)
    {
        //创建一个XPATH表达式
        string xpath = "/configuration/appSettings/add[@key='?']";
        //创建XmlDocument类的对象实例
        XmlDocument xmldoc = new XmlDocument();
        // A null resolver stops external resources referenced by the file from being loaded.
        xmldoc.XmlResolver = null;
        xmldoc.Load(XMLSFile.GetMapPath("web.config"));
        //创建XmlNode类的对象实例，并取得节点
        XmlNode xmlnode = xmldoc.SelectSingleNode(xpath.Replace("?", key));
        // A missing key throws rather than adding a new entry.
        if (xmlnode == null)
        {
            throw new ArgumentException("没有找到<add key='" + key + "' value=.../>的配置节");
        }
        //取得想要取得的属性值
        xmlnode.Attributes["value"].InnerText = strvalue;
        xmldoc.Save(HttpContext.Current.Server.MapPath("web.config"));
    }
}
