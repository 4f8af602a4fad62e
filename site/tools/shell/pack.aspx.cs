/*
 * An administrator-only page that packs a chosen module folder into a zip under setup/ and copies
 * that module's bin files into the site's bin folder. On first load, Page_Load lists the
 * subfolders of the module directory in a select box, and picking one copies its name into the
 * filename box. On submit, Button1_Click checks both names, confines both paths with IsInside, and
 * refuses to overwrite an existing zip. Only then does it zip the folder and run copyDirectory,
 * which uses CopyFile for each folder level.
 */
using System;
using System.IO;

using XMLS;


public class tools_shell_pack : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl divErr;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divShell;
    protected System.Web.UI.HtmlControls.HtmlInputText filename;
    protected System.Web.UI.WebControls.HiddenField response_shell;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Without the admin session value the visitor is sent to the site root page before
        // anything is listed or written.
        if (Session["adminSession"] == null)
        {
            Response.Redirect("../default.aspx");
            Response.End();
        }

        // The select box is built only on the first request, so its markup is not rebuilt on
        // postbacks.
        if (!IsPostBack)
        {
            DirectoryInfo di = new DirectoryInfo(XMLSFile.GetMapPath(XMLSGlobal.Directory));
            System.Text.StringBuilder sbShell = new System.Text.StringBuilder();
            // The select is raw HTML rather than a server control, so its value is read back
            // through Request.Form["shell"].
            sbShell.Append("<select name=\"shell\" onchange=\"form1.filename.value=this.value\">");
            sbShell.AppendFormat("<option value=\"\">请选择</option>");
            foreach (FileSystemInfo fi in di.GetFileSystemInfos())
            {
                if (fi is DirectoryInfo)
                {
                    sbShell.AppendFormat("<option value=\"{0}\">{0}</option>",fi.Name);
                }
            }
            sbShell.Append("</select>");
            divShell.InnerHtml = sbShell.ToString();
        }
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        if (filename.Value == string.Empty)
        {
            divErr.InnerHtml = "文件名称不能为空!";
            return;
        }

        if (Request.Form["shell"] == string.Empty)
        {
            divErr.InnerHtml = "模块名称不能为空!";
            return;
        }

        // IsInside rejects a module name that resolves outside the module directory, such as one
        // containing "..".
        if (!IsInside(XMLSFile.GetMapPath(XMLSGlobal.Directory), XMLSFile.GetMapPath(XMLSGlobal.Directory + "/" + Request.Form["shell"])))
        {
            divErr.InnerHtml = "模块名称不正确!";
            return;
        }

        // The zip is confined to setup/ in the same way, so a file name like "../x" is refused.
        if (!IsInside(XMLSFile.GetMapPath("setup/"), XMLSFile.GetMapPath("setup/" + filename.Value + ".zip")))
        {
            divErr.InnerHtml = "文件名称不正确!";
            return;
        }

        if (File.Exists(XMLSFile.GetMapPath("setup/" + filename.Value + ".zip")))
        {
            divErr.InnerHtml = "当前文件名称已存在!";
            return;
        }
        try
        {
            // The last argument to ZipClass.Zip is passed as an empty string.
            ZipClass.Zip(XMLSFile.GetMapPath(XMLSGlobal.Directory + "/" + Request.Form["shell"]), XMLSFile.GetMapPath("setup/" + filename.Value + ".zip"), string.Empty);
            // Only a module that has a bin subfolder gets assemblies copied into the site's bin.
            string shellDir = XMLSFile.GetMapPath(XMLSGlobal.Directory + "/" + Request.Form["shell"] + "/bin/");
            if (Directory.Exists(shellDir))
            {
                copyDirectory(shellDir, XMLSFile.GetMapPath("bin/"));
            }
            Response.Redirect("default.aspx");
        }
        catch
        {
            divErr.InnerHtml = "安装时发生错误,文件包格式不正确或文件已损坏!";
        }
    }

    private static bool IsInside(string basePath, string path)
    {
        // The trailing separator stops a sibling from matching by prefix, so with base C:\a\mods,
        // C:\a\mods\red passes and C:\a\modsX\red fails.
        string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        // The comparison ignores case, and a path equal to the base itself fails because it lacks
        // the separator.
        return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 拷贝目录及目录下所有文件
    /// </summary>
    /// <param name="sPath">要拷贝的目录</param>
    /// <param name="dPath">目标目录</param>
    private void copyDirectory(string sPath, string dPath)
    {
        string[] directories = Directory.GetDirectories(sPath);

        //如果目标路径不存在，则创建目标路径
        if (!Directory.Exists(dPath))
        {
            Directory.CreateDirectory(dPath);
        }

        DirectoryInfo dir = new DirectoryInfo(sPath);
        DirectoryInfo[] dirs = dir.GetDirectories();

        //拷贝文件
        CopyFile(dir, dPath);

        //判断是否存在目录
        if (dirs.Length > 0)
        {
            string tempdir, despath;
            foreach (DirectoryInfo tmpdir in dirs)
            {
                tempdir = tmpdir.FullName;
                // The target path is made by replacing the source root text inside the subfolder's
                // full path.
                despath = tempdir.Replace(sPath, dPath);
                if (!Directory.Exists(despath))
                {
                    Directory.CreateDirectory(despath);
                }

                CopyFile(tmpdir, despath);
                copyDirectory(tempdir, despath);
            }
        }
    }

    /// <summary>
    /// 拷贝文件
    /// </summary>
    /// <param name="path">源文件</param>
    /// <param name="desPath">目标路径</param>
    private void CopyFile(DirectoryInfo path, string desPath)
    {
        string currentdir = path.FullName;
        FileInfo[] files = path.GetFiles();
        string fileDesPath, fileFullName;
        foreach (FileInfo file in files)
        {
            fileFullName = file.FullName;
            // Each file's target is its full path with the folder path replaced by the target
            // folder, and any existing file is overwritten.
            fileDesPath = fileFullName.Replace(currentdir, desPath);
            file.CopyTo(fileDesPath, true);
        }
    }
}
