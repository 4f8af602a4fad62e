/*
 * Runs one SQL text against the connection string in Connect, opening and disposing a new
 * connection on each call, and returns the affected-row count.
 */
using System.Data.SqlClient;

namespace XMLS
{
    public class XMLSMSSql
    {
        /// <summary>
        /// 连接字符串
        /// </summary>
        public string Connect { get; set; }

        /// <summary>
        /// 执行 SQL 脚本, 返回影响的行数
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            using (SqlConnection conn = new SqlConnection(Connect))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
