/*
 * Reads the product levels a staff role may see for stock work by joining StaffRoleInventory to
 * ProductLevel on ProductLevelID. Each matching row becomes a Shop_Data with its ID and name, in
 * ascending ID order. A role with no linked levels yields an empty list rather than null. The
 * caller supplies an already open connection.
 */
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;
using System.Collections.Generic;

namespace ClsWebInventory
{
    public class Shop_Data
    {
        public int ProductLevelID { get; set; }
        public string ProductLevelName { get; set; }
    }

    public class Shops
    {
        public static List<Shop_Data> GetInventoryViewForStock(CDBUtil dbUtil, MySqlConnection conn, int staffRoleId)
        {
            List<Shop_Data> list = new List<Shop_Data>();
            MySqlCommand select = new MySqlCommand("SELECT p.ProductLevelID, p.ProductLevelName FROM StaffRoleInventory s" +
            " JOIN ProductLevel p ON s.ProductLevelID=p.ProductLevelID" +
            " WHERE s.StaffRoleID=@staffRoleId ORDER BY p.ProductLevelID", conn);
            select.Parameters.AddWithValue("@staffRoleId", staffRoleId);
            using (MySqlDataReader reader = select.ExecuteReader())
            {
                while (reader.Read())
                {
                    list.Add(new Shop_Data { ProductLevelID = reader.GetInt32(0), ProductLevelName = reader.GetString(1) });
                }
            }
            return list;
        }
    }
}
