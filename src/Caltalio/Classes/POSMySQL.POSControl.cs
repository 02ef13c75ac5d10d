/*
 * Provides the database access used by the other classes. EstablishConnection opens a MySQL
 * connection from the ConnectionString app setting and hands it to the caller, who must close it.
 * ProductLevel and UtilityFunction each read one row by ID into object properties. If no row
 * matches, they leave those properties unchanged instead of clearing them.
 */
using MySql.Data.MySqlClient;
using System.Configuration;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            // The connection is returned already open, so callers can run commands at once but own
            // its disposal.
            conn.Open();
            return conn;
        }
    }

    public class ProductLevel
    {
        public int ProductLevelId { get; set; }
        public string ProductLevelName { get; set; }

        public void GetProductLevel(MySqlConnection conn, int id)
        {
            MySqlCommand select = new MySqlCommand("SELECT ProductLevelID, ProductLevelName FROM ProductLevel WHERE ProductLevelID=@id", conn);
            select.Parameters.AddWithValue("@id", id);
            using (MySqlDataReader reader = select.ExecuteReader())
            {
                // With no matching ID, both properties keep their earlier values.
                if (reader.Read())
                {
                    ProductLevelId = reader.GetInt32(0);
                    ProductLevelName = reader.GetString(1);
                }
            }
        }
    }

    public class FormatClass
    {
        public string CultureString { get; set; }
        public string MaterialQtyFormat { get; set; }
        public string FullDateFormat { get; set; }
    }

    public class UtilityFunction
    {
        public void FormatParam(ref FormatClass formatClass, int langId, MySqlConnection conn)
        {
            MySqlCommand select = new MySqlCommand("SELECT CultureString, MaterialQtyFormat, FullDateFormat FROM Languages WHERE LangID=@langId", conn);
            select.Parameters.AddWithValue("@langId", langId);
            using (MySqlDataReader reader = select.ExecuteReader())
            {
                // An unknown langId leaves all three format strings as they were.
                if (reader.Read())
                {
                    formatClass.CultureString = reader.GetString(0);
                    formatClass.MaterialQtyFormat = reader.GetString(1);
                    formatClass.FullDateFormat = reader.GetString(2);
                }
            }
        }
    }
}
