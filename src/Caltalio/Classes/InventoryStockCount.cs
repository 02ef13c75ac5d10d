/*
 * Supports a monthly stock count screen with three helpers. One fills day, month and year
 * drop-downs. One finds the newest document date for a shop and document type, by status. One
 * streams a DataTable to the browser as a CSV download. StockCountMonthly reads its DocumentTypeId
 * property inside every query, so set it before calling either date method; otherwise it stays at
 * 0.
 */
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;

namespace InventoryStockCount
{
    public class DateDropdownItem
    {
        public static CultureInfo dateProvider = CultureInfo.InvariantCulture;

        /// <summary>
        /// Adds days 1 to 31 whatever the month, so a day such as 31 in a shorter month is not
        /// ruled out here.
        /// </summary>
        public static void CreateDateDropdownList(ref DropDownList ddl)
        {
            for (int i = 1; i <= 31; i++)
            {
                ddl.Items.Add(i.ToString());
            }
        }

        public static void CreateMonthDropdownList(ref DropDownList ddl)
        {
            for (int i = 1; i <= 12; i++)
            {
                // Month names come from the invariant culture, so the text is English whatever the
                // user's language; each item's value is the month number 1 to 12.
                ddl.Items.Add(new ListItem(dateProvider.DateTimeFormat.GetMonthName(i), i.ToString()));
            }
        }

        public static void CreateYearDropdownList(ref DropDownList ddl)
        {
            // Lists the current year and the four before it, newest first, as four-digit strings.
            for (int i = 0; i < 5; i++)
            {
                ddl.Items.Add(DateTime.Now.AddYears(-i).ToString("yyyy", CultureInfo.InvariantCulture));
            }
        }
    }

    public class StockCountMonthly
    {
        /// <summary>
        /// Status values stored in Document.DocumentStatus: 1 is saved and 2 is approved.
        /// </summary>
        const int StatusSaved = 1;
        const int StatusApproved = 2;

        public int DocumentTypeId { get; set; }

        public StockCountMonthly(int shopId)
        {
        }

        public void GetLastCountDate(CDBUtil dbUtil, MySqlConnection conn, int shopId, out DateTime lastCountDate)
        {
            // Only approved documents count toward the last count date; the bool result is
            // dropped, so no match leaves DateTime.MinValue.
            NewestDocumentDate(conn, shopId, StatusApproved, out lastCountDate);
        }

        public bool CheckTransferDocument(CDBUtil dbUtil, MySqlConnection conn, int shopId, out DateTime lastTransfer)
        {
            // Looks only at saved, not yet approved, documents; returns false if there are none.
            return NewestDocumentDate(conn, shopId, StatusSaved, out lastTransfer);
        }

        bool NewestDocumentDate(MySqlConnection conn, int shopId, int status, out DateTime date)
        {
            MySqlCommand select = new MySqlCommand("SELECT MAX(DocumentDate) FROM Document" +
            " WHERE ShopID=@shopId AND DocumentTypeID=@documentTypeId AND DocumentStatus=@status", conn);
            select.Parameters.AddWithValue("@shopId", shopId);
            select.Parameters.AddWithValue("@documentTypeId", DocumentTypeId);
            select.Parameters.AddWithValue("@status", status);
            // MAX over no rows gives SQL NULL, which arrives as DBNull rather than DateTime, so
            // both lines below treat it as not found: the date becomes MinValue and the method
            // returns false.
            object result = select.ExecuteScalar();
            date = result is DateTime ? (DateTime)result : DateTime.MinValue;
            return result is DateTime;
        }
    }

    public class ExportDataTableToCSV
    {
        public static void ExportDataToCSV(DataTable dt, string name)
        {
            StringBuilder sb = new StringBuilder();
            // Header row and data rows pass through CsvField and end in CRLF line breaks.
            sb.Append(string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => CsvField(c.ColumnName))) + "\r\n");
            foreach (DataRow dr in dt.Rows)
            {
                sb.Append(string.Join(",", dr.ItemArray.Select(v => CsvField(v.ToString()))) + "\r\n");
            }

            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "text/csv";
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + name + ".csv\"");
            response.Write(sb.ToString());
            // End stops the rest of the page from running, so nothing more is written after the
            // CSV.
            response.End();
        }

        static string CsvField(string value)
        {
            // Quotes a field only when it holds a comma, quote or line break, and doubles any
            // inner quotes; for example a"b,c becomes "a""b,c".
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
