/*
 * Holds settings read once per application domain. The static initializers load the module
 * directory from appSettings and the start module from the data/shell.map.config map file on first
 * use of the class. Restart unloads the domain after a delay so fresh values are read.
 */
using System.Configuration;
using System.Threading;
using System.Web;

namespace XMLS
{
    /// <summary>
    /// 系统全局设置, 每次启动时读取一次
    /// </summary>
    public static class XMLSGlobal
    {
        /// <summary>
        /// xmls.aspx 读取页面路径的查询参数名
        /// </summary>
        public const string QueryXmls = "xmls";

        private static readonly string directory = ConfigurationManager.AppSettings["XMLSDirectory"];
        /// <summary>
        /// A missing or malformed map file makes the first use of this class throw a
        /// TypeInitializationException, and every later use in the same domain throws again.
        /// </summary>
        private static readonly string startShell = XMLSMapFile.GetKeyValue(XMLSFile.GetMapPath("data/shell.map.config"), "startShell");
        private static Timer restart;

        /// <summary>
        /// 模块目录(相对于站点根目录)
        /// </summary>
        public static string Directory
        {
            get { return directory; }
        }

        /// <summary>
        /// 起动模块
        /// </summary>
        public static string StartShell
        {
            get { return startShell; }
        }

        /// <summary>
        /// 重启系统: 一秒后卸载应用程序域, 让当前请求先完成; 之后的请求重新读取设置
        /// </summary>
        public static void Restart()
        {
            // The field keeps the Timer referenced so it is not collected before it fires.
            restart = new Timer(delegate { HttpRuntime.UnloadAppDomain(); }, null, 1000, Timeout.Infinite);
        }
    }
}
