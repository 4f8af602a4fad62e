/*
 * Wraps SharpZipLib's FastZip to pack a directory into a zip and to extract a zip into a
 * directory, applying the given password to both.
 */
using ICSharpCode.SharpZipLib.Zip;

namespace XMLS
{
    /// <summary>
    /// 压缩目录, 包内路径相对于该目录
    /// </summary>
    public class ZipClass
    {
        public static void Zip(string folder, string zipFile, string password)
        {
            FastZip zip = new FastZip();
            zip.Password = password;
            // Passing true makes the archive include files in subfolders as well.
            zip.CreateZip(zipFile, folder, true, null);
        }
    }

    /// <summary>
    /// 解压到目录
    /// </summary>
    public class UnZipClass
    {
        public static void UnZip(string zipFile, string folder, string password)
        {
            FastZip zip = new FastZip();
            zip.Password = password;
            zip.ExtractZip(zipFile, folder, null);
        }
    }
}
