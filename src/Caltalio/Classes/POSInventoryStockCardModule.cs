/*
 * Builds stock card data. The first method lists the document types that move stock, along with
 * their movement factor. The second takes that table as its columns argument and builds a
 * per-material report with one column per type, plus a running balance. A third helper turns a
 * quantity in that result into stock-count units using the row's own ratio.
 */
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;
using System;
using System.Data;

namespace POSInventoryStockCardModule
{
    public static class StockCardModule
    {
        public static DataTable StockCountColumn(CDBUtil dbUtil, MySqlConnection conn)
        {
            MySqlCommand select = new MySqlCommand("SELECT DocumentTypeID, DocumentTypeName, MovementInStock FROM DocumentType" +
            " WHERE MovementInStock<>0 ORDER BY DocumentTypeID", conn);
            DataTable dt = new DataTable();
            using (MySqlDataReader reader = select.ExecuteReader())
            {
                dt.Load(reader);
            }
            return dt;
        }

        public static DataTable MonthlyStockCountViewDetail(CDBUtil dbUtil, MySqlConnection conn, DataTable columns, int shopId, DateTime dateFrom, DateTime dateTo,
            int filter1, int filter2, int filter3, int filter4, string filterList)
        {
            string typeColumns = "";
            foreach (DataRow dr in columns.Rows)
            {
                // Each type gets a SUM limited to documents on or after dateFrom; the type ID is
                // converted to int before it is put into the SQL, and backticks in the name are
                // doubled so the alias stays one quoted identifier.
                typeColumns += ", SUM(IF(d.DocumentTypeID=" + Convert.ToInt32(dr["DocumentTypeID"]) + " AND d.DocumentDate>=@dateFrom, dd.ProductAmount, 0))" +
                " AS `" + dr["DocumentTypeName"].ToString().Replace("`", "``") + "`";
            }

            // The LEFT JOIN keeps materials with no qualifying documents, so they show 0 in every
            // column; Summary has no lower date bound, so it is the signed balance of all approved
            // documents up to the end date.
            MySqlCommand select = new MySqlCommand("SELECT m.MaterialCode, m.MaterialName, m.StockCountUnitName, m.StockCountUnitRatio" + typeColumns +
            ", IFNULL(SUM(dd.ProductAmount * t.MovementInStock), 0) AS Summary" +
            " FROM Materials m" +
            " LEFT JOIN (DocDetail dd" +
            " JOIN Document d ON dd.DocumentID=d.DocumentID AND dd.ShopID=d.ShopID" +
            " JOIN DocumentType t ON d.DocumentTypeID=t.DocumentTypeID)" +
            " ON dd.ProductID=m.MaterialID AND d.ShopID=@shopId AND d.DocumentStatus=2" +
            " AND d.DocumentDate<@dateEnd AND t.MovementInStock<>0" +
            " GROUP BY m.MaterialID ORDER BY m.MaterialCode", conn);
            select.Parameters.AddWithValue("@shopId", shopId);
            select.Parameters.AddWithValue("@dateFrom", dateFrom.Date);
            // The end bound is the day after dateTo at midnight and is compared with <, so
            // documents at any time on dateTo are included.
            select.Parameters.AddWithValue("@dateEnd", dateTo.Date.AddDays(1));

            DataTable dt = new DataTable();
            using (MySqlDataReader reader = select.ExecuteReader())
            {
                dt.Load(reader);
            }
            return dt;
        }

        public static decimal ConvertMaterialAmountInStockCountToStockCountUnit(DataTable dt, int row, string column)
        {
            // Divides by StockCountUnitRatio; for example 2500 with a ratio of 1000 gives 2.5, and
            // a ratio of 0 throws DivideByZeroException.
            return Convert.ToDecimal(dt.Rows[row][column]) / Convert.ToDecimal(dt.Rows[row]["StockCountUnitRatio"]);
        }
    }
}
