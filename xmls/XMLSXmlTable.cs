/*
 * Loads and saves a DataTable through DataSet XML files. Loading returns only the first table.
 * Saving writes the table's whole owning DataSet, so the table must belong to one.
 */
using System.Data;

namespace XMLS
{
    /// <summary>
    /// 以 DataSet XML(含架构)保存的数据表
    /// </summary>
    public static class XMLSXmlTable
    {
        public static DataTable LoadXmlTable(string file)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(file);
            return ds.Tables[0];
        }

        public static void UpdateXmlTable(string file, DataTable table)
        {
            table.DataSet.WriteXml(file, XmlWriteMode.WriteSchema);
        }
    }
}
