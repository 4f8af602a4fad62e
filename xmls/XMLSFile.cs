using System.IO;
using System.Text;
using System.Web;

namespace XMLS
{
    public static class XMLSFile
    {
        /// <summary>
        /// 站点根目录下的物理路径
        /// </summary>
        /// <param name="path">相对路径, 可以 / 开头</param>
        public static string GetMapPath(string path)
        {
            return Path.Combine(HttpRuntime.AppDomainAppPath, path.TrimStart('/', '\\').Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// 模块目录下的物理路径
        /// </summary>
        public static string GetShellFilePath(string shell, string path)
        {
            return GetMapPath(XMLSGlobal.Directory + "/" + shell + "/" + path);
        }

        /// <summary>
        /// 读取文本文件
        /// </summary>
        /// <param name="encoding">为 null 时用 UTF-8</param>
        public static void OpenTextFile(string path, Encoding encoding, out string text)
        {
            text = File.ReadAllText(path, encoding ?? Encoding.UTF8);
        }
    }
}
