/*
 * An ASP.NET page for monthly stock counts. OnInit fills numbered labels with translated text, and
 * Page_Load only proceeds when StaffID, StaffRoleID and LangID are all in the request. It then
 * writes those values as a JSON object into a script block and opens a MySQL connection that the
 * page keeps in a field until Page_Unload closes it. On first load it fills the inventory and date
 * dropdowns and then chooses the count month from the last transfer document. The export handler
 * builds a seven-column table from a saved document or from a computed monthly view and sends it
 * out as CSV.
 */
using InventoryStockCount;
using LoggingErrorMessage;
using MySql.Data.MySqlClient;
using POSInventoryPOROModule;
using POSInventoryStockCardModule;
using POSMySQL.POSControl;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Profile;

/// <summary>
/// Implementing IRequiresSessionState makes ASP.NET give this page read and write access to session
/// state.
/// </summary>
public class Inventory_MonthlyStock : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Receives the script block that defines require_var on the client.
    /// </summary>
    protected System.Web.UI.WebControls.Literal Require_Var;
    protected System.Web.UI.WebControls.HiddenField enableBtnApprove;
    /// <summary>
    /// When this holds a nonzero number, GetStock reads that saved document; when it is empty or
    /// "0", GetStock computes the selected month instead.
    /// </summary>
    protected System.Web.UI.WebControls.HiddenField DocumentID;
    protected System.Web.UI.WebControls.Button BtnExportExcel1;
    protected System.Web.UI.WebControls.Label lbl_3_1;
    protected System.Web.UI.WebControls.Label lbl_3_15;
    protected System.Web.UI.WebControls.Label lbl_2_1;
    protected System.Web.UI.WebControls.Label lbl_1_1;
    protected System.Web.UI.WebControls.Label lbl_1_2;
    protected System.Web.UI.WebControls.Label lbl_2_2;
    protected System.Web.UI.WebControls.Label lbl_2_3;
    protected System.Web.UI.WebControls.Label lbl_2_17;
    protected System.Web.UI.WebControls.Label lbl_2_4;
    protected System.Web.UI.WebControls.Label lbl_2_5;
    protected System.Web.UI.WebControls.Label lblBtnReport;
    protected System.Web.UI.WebControls.Label lbl_2_15;
    protected System.Web.UI.WebControls.Label lbl_1_3;
    protected System.Web.UI.WebControls.DropDownList ddlInv;
    protected System.Web.UI.WebControls.Label lbl_1_4;
    protected System.Web.UI.WebControls.TextBox txtLastTransferDate;
    protected System.Web.UI.WebControls.Label lbl_2_8;
    protected System.Web.UI.WebControls.Label lbl_2_16;
    protected System.Web.UI.WebControls.Label lbl_1_5;
    protected System.Web.UI.WebControls.TextBox txtCountStockMonth;
    protected System.Web.UI.WebControls.DropDownList ddlCountStockMonth;
    protected System.Web.UI.WebControls.DropDownList ddlCountStockYear;
    protected System.Web.UI.WebControls.Label lbl_2_6;
    protected System.Web.UI.WebControls.Label lbl_1_6;
    protected System.Web.UI.WebControls.Label lbl_1_7;
    protected System.Web.UI.WebControls.Label lbl_1_8;
    protected System.Web.UI.WebControls.Label lbl_2_7;
    protected System.Web.UI.WebControls.Label lbl_1_9;
    protected System.Web.UI.WebControls.Label lbl_1_10;
    protected UserControl_Footer Footer1;
    protected System.Web.UI.WebControls.DropDownList ddlInvHistory;
    protected System.Web.UI.WebControls.Label lbl_1_11;
    protected System.Web.UI.WebControls.DropDownList ddlDateFrom;
    protected System.Web.UI.WebControls.DropDownList ddlMonthFrom;
    protected System.Web.UI.WebControls.DropDownList ddlYearFrom;
    protected System.Web.UI.WebControls.Label lbl_1_12;
    protected System.Web.UI.WebControls.DropDownList ddlDateTo;
    protected System.Web.UI.WebControls.DropDownList ddlMonthTo;
    protected System.Web.UI.WebControls.DropDownList ddlYearTo;
    protected System.Web.UI.WebControls.Label lblBtnOkHistory;
    protected System.Web.UI.WebControls.Label lblBtnCancelHistoy;
    protected System.Web.UI.WebControls.Label lbl_3_4;
    protected System.Web.UI.WebControls.Label lbl_3_5;
    protected System.Web.UI.WebControls.Label lbl_2_9;
    protected System.Web.UI.WebControls.Label lbl_2_10;
    protected System.Web.UI.WebControls.Label lbl_3_6;
    protected System.Web.UI.WebControls.Label lbl_2_11;
    protected System.Web.UI.WebControls.Label lbl_2_12;
    protected System.Web.UI.WebControls.Label lbl_3_7;
    protected System.Web.UI.WebControls.Label lbl_2_13;
    protected System.Web.UI.WebControls.Label lbl_2_14;
    protected System.Web.UI.WebControls.HiddenField hfd_action_button;
    protected System.Web.UI.WebControls.Label lbl_3_2;
    protected System.Web.UI.WebControls.Label lbl_3_3;
    protected System.Web.UI.WebControls.Label lbl_3_8;
    protected System.Web.UI.WebControls.Label lbl_3_9;
    protected System.Web.UI.WebControls.Label lbl_3_10;
    protected System.Web.UI.WebControls.Label lbl_3_11;
    protected System.Web.UI.WebControls.Label lbl_3_12;
    protected System.Web.UI.WebControls.Label lbl_3_13;
    protected System.Web.UI.WebControls.Label lbl_3_14;
    protected System.Web.UI.WebControls.Label lbl_3_16;
    protected System.Web.UI.WebControls.Label lbl_3_17;
    protected System.Web.UI.WebControls.Label lbl_3_18;
    protected System.Web.UI.WebControls.Label lbl_3_19;
    protected System.Web.UI.WebControls.Label lbl_3_20;
    protected System.Web.UI.WebControls.Label lbl_3_21;
    protected System.Web.UI.WebControls.Label lbl_3_22;
    protected System.Web.UI.WebControls.Label lbl_3_23;
    protected System.Web.UI.WebControls.Label lbl_3_24;
    protected System.Web.UI.WebControls.Label lbl_3_25;
    protected System.Web.UI.WebControls.Label lbl_3_26;
    protected System.Web.UI.WebControls.Label lbl_3_27;
    protected System.Web.UI.WebControls.Label lbl_3_28;
    protected System.Web.UI.WebControls.Label lbl_3_29;
    protected System.Web.UI.WebControls.Label lbl_3_30;
    protected System.Web.UI.WebControls.Label lbl_3_31;
    protected System.Web.UI.WebControls.Label lbl_3_32;
    protected System.Web.UI.WebControls.Label lbl_3_33;
    protected System.Web.UI.WebControls.Label lbl_3_34;
    protected System.Web.UI.WebControls.Label lbl_3_35;
    protected System.Web.UI.WebControls.Label lbl_3_36;
    protected System.Web.UI.WebControls.Label lbl_3_37;
    /// <summary>
    /// The texts of lbl_4_1 to lbl_4_7 become the CSV column names in ExportStockExcel_Click.
    /// Translate sets them from language group 4 on every request, including postbacks.
    /// </summary>
    protected System.Web.UI.WebControls.Label lbl_4_1;
    protected System.Web.UI.WebControls.Label lbl_4_2;
    protected System.Web.UI.WebControls.Label lbl_4_3;
    protected System.Web.UI.WebControls.Label lbl_4_4;
    protected System.Web.UI.WebControls.Label lbl_4_5;
    protected System.Web.UI.WebControls.Label lbl_4_6;
    protected System.Web.UI.WebControls.Label lbl_4_7;
    protected System.Web.UI.WebControls.Label lbl_4_8;
    protected System.Web.UI.WebControls.Label lbl_4_9;
    protected System.Web.UI.WebControls.Label lbl_4_10;
    protected System.Web.UI.WebControls.Label lbl_4_11;
    protected System.Web.UI.WebControls.Label lbl_4_12;
    protected System.Web.UI.WebControls.Label lbl_4_13;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    CDBUtil dbUtil = new CDBUtil();
    /// <summary>
    /// Replaced by the connection that Page_Load opens, and closed in Page_Unload, so GetStock and
    /// the binding methods must run between those two events.
    /// </summary>
    MySqlConnection conn = new MySqlConnection();
    ProductLevel productLevel = new ProductLevel();
    /// <summary>
    /// Overwritten from the DBShopID app setting and also used to select the default inventory.
    /// </summary>
    string dbShopId = "0";
    int langId = 2;
    string resultText = "";
    /// <summary>
    /// Both dates are only placeholders until GetStockCountDate fills them through out parameters.
    /// </summary>
    DateTime lastCountDate = DateTime.Now;
    DateTime lastTransfer = DateTime.Now;
    /// <summary>
    /// Years are formatted with the invariant culture, so "yyyy" gives the same digits that the
    /// year dropdown values are compared against.
    /// </summary>
    IFormatProvider dateProvider = CultureInfo.InvariantCulture;
    FormatClass formatClass = new FormatClass();
    UtilityFunction posUtil = new UtilityFunction();
    int staffRole;
    POSInventoryPOROModule.POSInventoryPOROModule posInv;
    int staffId;
    /// <summary>
    /// Stays 0 when the DBShopID setting cannot be parsed.
    /// </summary>
    int defaultInv;
    new protected DefaultProfile Profile
    {
        get { return ((DefaultProfile)(this.Context.Profile)); }
    }
    new protected HttpApplication ApplicationInstance
    {
        get { return this.Context.ApplicationInstance; }
    }
    CultureInfo culture;

    /// <summary>
    /// Returns the canonical digits of a signed integer, or "0" when the text does not parse. For
    /// example " 42" gives "42", "-7" gives "-7", and "abc" or null gives "0". Request values
    /// therefore reach the script block only as numbers.
    /// </summary>
    static string ToJsonNumber(string value)
    {
        long number;
        return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number.ToString(CultureInfo.InvariantCulture) : "0";
    }

    protected void Page_Load(object sender, EventArgs e)
    {

        // Request.Params combines the query string, form, cookies and server variables. Without
        // all three values the page only writes a script that closes the window.
        if (Request.Params.Get("StaffID") != null && Request.Params.Get("StaffRoleID") != null && Request.Params.Get("LangID") != null)
        {

            try
            {
                // A missing or non-numeric setting makes int.Parse throw. The empty catch then
                // leaves defaultInv at 0.
                dbShopId = ConfigurationSettings.AppSettings["DBShopID"];
                defaultInv = int.Parse(dbShopId);
            }
            catch (Exception)
            {
            }


            // The JSON is built by hand, so every request value goes through ToJsonNumber.
            // docStatus is always 0 here.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("{");
            sb.Append("\"staffId\":" + ToJsonNumber(Request.Params.Get("StaffID")));
            sb.Append(",\"staffRole\":" + ToJsonNumber(Request.Params.Get("StaffRoleID")));
            sb.Append(",\"langId\":" + ToJsonNumber(Request.Params.Get("LangID")));
            sb.Append(",\"dbShopId\":" + dbShopId);
            sb.Append(",\"docStatus\":0");

            sb.Append("}");



            Require_Var.Text = "<script type=\"text/javascript\"> require_var = " + sb.ToString() + "</script>";

            try
            {
                // The connection is opened before the parameters are converted, so a bad parameter
                // is logged but still leaves the connection open for the rest of the request.
                conn = dbUtil.EstablishConnection();

                staffRole = Convert.ToInt32(Request.Params.Get("StaffRoleID"));
                staffId = Convert.ToInt32(Request.Params.Get("StaffID"));
                langId = Convert.ToInt32(Request.Params.Get("LangID"));

                // Fills formatClass with the quantity and date formats for langId. Its
                // CultureString becomes the culture used for every number and date shown on the
                // page.
                posUtil.FormatParam(ref formatClass, langId, conn);

                culture = new CultureInfo(formatClass.CultureString);
            }
            catch (Exception ex)
            {
                // Errors are appended to the log under the LogFiles folder one level above the
                // page, tagged with StockCountMonthly and PageLoad.
                LoggingErrorMessage.LoggingErrorMessage.WriteErrorLog(Server.MapPath("../LogFiles") + System.IO.Path.DirectorySeparatorChar, "StockCountMonthly", "PageLoad", ex.ToString());
            }

            // The order of these calls matters. GetStockCountDate reads ddlInv.SelectedValue, so
            // BindInv must run first. It also assigns values to the month and year dropdowns,
            // which BindDateDropDownlist fills.
            if (!IsPostBack)
            {
                BindInv();

                BindDateDropDownlist();

                GetStockCountDate();

                enableBtnApprove.Value = "1";
            }
        }
        else
        {
            Response.Write("<script type=\"text/javascript\">window.close();</script>");
        }
    }

    /// <summary>
    /// The header texts must all be different, because DataTable rejects a duplicate column name
    /// with a DuplicateNameException.
    /// </summary>
    protected void ExportStockExcel_Click(object sender, EventArgs e)
    {
        DataTable dt1 = new DataTable();
        dt1.Columns.Add(this.lbl_4_1.Text);
        dt1.Columns.Add(this.lbl_4_2.Text);
        dt1.Columns.Add(this.lbl_4_3.Text);
        dt1.Columns.Add(this.lbl_4_4.Text);
        dt1.Columns.Add(this.lbl_4_5.Text);
        dt1.Columns.Add(this.lbl_4_6.Text);
        dt1.Columns.Add(this.lbl_4_7.Text);

        DataTable dt = GetStock();

        if (dt != null)
        {
            // A Summary column means the table came from the computed monthly view. Its quantity
            // is converted to the stock-count unit, and the two other numeric columns are written
            // as 0.
            if (dt.Columns.Contains("Summary"))
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];



                    DataRow nr = dt1.NewRow();
                    // Row numbers shown in the file start at 1.
                    nr[0] = i + 1;
                    nr[1] = dr["MaterialCode"].ToString();
                    nr[2] = dr["MaterialName"].ToString();
                    nr[3] = StockCardModule.ConvertMaterialAmountInStockCountToStockCountUnit(dt, i, "Summary").ToString(formatClass.MaterialQtyFormat, culture);
                    nr[4] = 0;
                    nr[5] = 0;
                    nr[6] = dr["StockCountUnitName"];
                    dt1.Rows.Add(nr);
                }
            }
            else
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    DataRow nr = dt1.NewRow();

                    decimal pDiscount = Convert.ToDecimal(dr["ProductDiscount"]);
                    // A stored amount of -1 is exported as 0. For example, discount 10 with amount
                    // 12 gives a difference of 2, while discount 10 with amount -1 gives 0 and
                    // -10.
                    decimal pAmount = Convert.ToDecimal(dr["ProductAmount"]) == -1 ? 0 : Convert.ToDecimal(dr["ProductAmount"]);
                    decimal diffAmount = pAmount - pDiscount;

                    nr[0] = i + 1;
                    nr[1] = dr["MaterialCode"];
                    nr[2] = dr["MaterialName"];
                    nr[3] = pDiscount.ToString(formatClass.MaterialQtyFormat, culture);
                    nr[4] = pAmount.ToString(formatClass.MaterialQtyFormat, culture);
                    nr[5] = diffAmount.ToString(formatClass.MaterialQtyFormat, culture);
                    nr[6] = dr["UnitName"];
                    dt1.Rows.Add(nr);
                }
            }

        }

        // The file name is taken from the translated text of lbl_1_1.
        InventoryStockCount.ExportDataTableToCSV.ExportDataToCSV(dt1, lbl_1_1.Text);

    }

    /// <summary>
    /// Chooses between the rows of a saved document and a freshly computed view of the month
    /// selected in the dropdowns. The dropdown values must parse as integers, or int.Parse throws.
    /// </summary>
    DataTable GetStock()
    {
        DataTable dt = null;

        int shopId = int.Parse(ddlInv.SelectedValue);
        int documentId = int.Parse(!string.IsNullOrEmpty(DocumentID.Value) ? DocumentID.Value : "0");
        if (documentId != 0)
        {
            bool bTemp = false;

            MySqlParameter shopIDParam = new MySqlParameter("@shopId", shopId);
            MySqlParameter docIDParam = new MySqlParameter("@documentId", documentId);

            // A first query counts temporary detail rows. If there is at least one, the second
            // query reads DocDetailTemp instead of DocDetail.
            MySqlCommand select = new MySqlCommand(" SELECT COUNT(*) FROM DocDetailTemp " +
            " WHERE DocumentID=@documentId " +
            " AND ShopID=@shopId",
            conn);
            select.Parameters.Add(docIDParam);
            select.Parameters.Add(shopIDParam);

            MySqlDataReader reader = select.ExecuteReader();

            while (reader.Read())
            {
                if (reader.GetInt32(0) > 0)
                {
                    bTemp = true;
                }
            }
            if (reader != null) reader.Close();

            // The table name can only be one of two fixed literals. The LEFT JOINs keep the
            // document row even when it has no detail or material rows, and the results are
            // ordered by material code.
            select = new MySqlCommand("SELECT a.DocumentStatus, b.ProductDiscount, b.ProductAmount, b.UnitName, c.MaterialCode, c.MaterialName " +
            " FROM Document a" +
            " LEFT JOIN " + (bTemp ? " DocDetailTemp " : " DocDetail ") + " b " +
            " ON a.DocumentID=b.DocumentID " +
            " AND a.ShopID=b.ShopID " +
            " LEFT JOIN Materials c " +
            " ON b.ProductID=c.MaterialID " +
            " WHERE a.DocumentID=@documentId " +
            " AND a.ShopID=@shopId" +
            " ORDER BY c.MaterialCode ASC, MaterialName ASC ",
            conn);
            select.Parameters.Add(docIDParam);
            select.Parameters.Add(shopIDParam);

            reader = select.ExecuteReader();

            dt = new DataTable();
            dt.Load(reader);

            if (reader != null) reader.Close();
        }
        else
        {
            // The range covers the whole selected month, from day 1 to DaysInMonth. For example,
            // month 2 of a leap year ends on day 29.
            DateTime dateFrom = new DateTime(int.Parse(ddlCountStockYear.SelectedValue), int.Parse(ddlCountStockMonth.SelectedValue), 1);
            DateTime dateTo = new DateTime(int.Parse(ddlCountStockYear.SelectedValue), int.Parse(ddlCountStockMonth.SelectedValue), DateTime.DaysInMonth(int.Parse(ddlCountStockYear.SelectedValue), int.Parse(ddlCountStockMonth.SelectedValue)));
            System.Data.DataTable columnTable = StockCardModule.StockCountColumn(dbUtil, conn);
            dt = StockCardModule.MonthlyStockCountViewDetail(dbUtil, conn, columnTable, int.Parse(ddlInv.SelectedValue), dateFrom, dateTo, 1, 1, 1, 1, "1");

        }

        return dt;
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        // Releases the connection kept in the field for the whole request.
        conn.Close();
    }

    /// <summary>
    /// Sets the count month, the count year and the history start year from the last transfer
    /// document when one exists, and otherwise from the previous calendar month.
    /// </summary>
    protected void GetStockCountDate()
    {
        StockCountMonthly stockCount = new StockCountMonthly(int.Parse(ddlInv.SelectedValue));
        stockCount.DocumentTypeId = (int)DocumentType.DocumentTypeEnum.MonthlyStockCounting;
        stockCount.GetLastCountDate(dbUtil, conn, Convert.ToInt32(ddlInv.SelectedValue), out lastCountDate);
        // When a transfer exists, the month and year dropdowns are disabled, which fixes the count
        // period to the month of the transfer.
        bool isTransfer = stockCount.CheckTransferDocument(dbUtil, conn, Convert.ToInt32(ddlInv.SelectedValue), out lastTransfer);
        if (isTransfer)
        {

            ddlCountStockMonth.Enabled = false;
            ddlCountStockYear.Enabled = false;

            if (isTransfer)
            {
                txtLastTransferDate.Text = lastTransfer.ToString(formatClass.FullDateFormat, culture);
                ddlCountStockMonth.SelectedValue = lastTransfer.Month.ToString();
                ddlCountStockYear.SelectedValue = lastTransfer.ToString("yyyy", dateProvider);
            }
            else
            {
                txtLastTransferDate.Text = "-";
                ddlCountStockMonth.SelectedValue = lastCountDate.Month.ToString();
                ddlCountStockYear.SelectedValue = lastCountDate.ToString("yyyy", dateProvider);
            }

            // A transfer from an earlier year moves the history start year to the year before the
            // current one. For example, with current year Y and a transfer in Y-3, ddlYearFrom
            // becomes Y-1.
            if (int.Parse(lastTransfer.ToString("yyyy", dateProvider)) < int.Parse(DateTime.Now.ToString("yyyy", dateProvider))){
                ddlYearFrom.SelectedValue = (int.Parse(DateTime.Now.ToString("yyyy", dateProvider))-1).ToString();
            } else {
                ddlYearFrom.SelectedValue = lastTransfer.ToString("yyyy", dateProvider);
            }
            
        }
        else
        {
            txtLastTransferDate.Text = "-";

            // AddMonths(-1) moves January back to December of the previous year. The "##" format
            // writes the month without a leading zero, matching the dropdown values such as "3" or
            // "12".
            ddlCountStockMonth.SelectedValue = string.Format("{0:##}", (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)).AddMonths(-1).Month);
            ddlCountStockYear.SelectedValue = (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)).AddMonths(-1).ToString("yyyy", dateProvider);
            
        }

        int year = int.Parse(ddlCountStockYear.SelectedValue);
        int month = int.Parse(ddlCountStockMonth.SelectedValue);
        int day = DateTime.DaysInMonth(year, month);

        // Compares today with midnight at the start of the month's last day. If the month is still
        // running the message in lbl_2_8 is swapped, but on the last day itself it is not.
        if (DateTime.Today < new DateTime(year, month, day))
        {
            lbl_2_8.Text = lbl_3_30.Text;
        }

    }

    /// <summary>
    /// Fills the day, month and year dropdowns. By default the history range runs from day 1 of the
    /// previous month to the last day of the current month.
    /// </summary>
    protected void BindDateDropDownlist()
    {
        //Initial Day
        InventoryStockCount.DateDropdownItem.dateProvider = culture;
        InventoryStockCount.DateDropdownItem.CreateDateDropdownList(ref ddlDateFrom);
        InventoryStockCount.DateDropdownItem.CreateDateDropdownList(ref ddlDateTo);
        ddlDateFrom.SelectedValue = "1";
        ddlDateTo.SelectedValue = string.Format("{0:0}",DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));

        //Initial Month
        InventoryStockCount.DateDropdownItem.CreateMonthDropdownList(ref ddlCountStockMonth);
        InventoryStockCount.DateDropdownItem.CreateMonthDropdownList(ref ddlMonthFrom);
        InventoryStockCount.DateDropdownItem.CreateMonthDropdownList(ref ddlMonthTo);
        // In January this selects month 12, but the year dropdowns are not adjusted here.
        ddlMonthFrom.SelectedValue = DateTime.Now.AddMonths(-1).Month.ToString();
        ddlMonthTo.SelectedValue = DateTime.Now.Month.ToString();

        //Initial Year
        InventoryStockCount.DateDropdownItem.CreateYearDropdownList(ref ddlCountStockYear);
        InventoryStockCount.DateDropdownItem.CreateYearDropdownList(ref ddlYearFrom);
        InventoryStockCount.DateDropdownItem.CreateYearDropdownList(ref ddlYearTo);
        ddlYearTo.SelectedValue = DateTime.Now.ToString("yyyy", dateProvider);
    }

    public void BindInv()
    {
        // Lists the inventories visible to the staff role given in the request.
        List<ClsWebInventory.Shop_Data> q = ClsWebInventory.Shops.GetInventoryViewForStock(dbUtil, conn, int.Parse(Request.Params.Get("StaffRoleID")));
        if (q.Count > 0)
        {
            for (int i = 0; i <= q.Count - 1; i++)
            {
                System.Web.UI.WebControls.ListItem nameInvItem = new System.Web.UI.WebControls.ListItem();
                nameInvItem.Text = q[i].ProductLevelName;
                nameInvItem.Value = q[i].ProductLevelID.ToString();
                this.ddlInv.Items.Add(nameInvItem);
                // The same ListItem object goes into both dropdowns, so a Selected flag set
                // through one list is also seen through the other.
                this.ddlInvHistory.Items.Add(nameInvItem);
            }

        }
        else
        {
            // When the role sees no inventories, the list falls back to a single entry for
            // defaultInv.
            ProductLevel productLevel = new ProductLevel();
            productLevel.GetProductLevel(conn, defaultInv);
            System.Web.UI.WebControls.ListItem nameInvItem = new System.Web.UI.WebControls.ListItem();
            nameInvItem.Text = productLevel.ProductLevelName;
            nameInvItem.Value = productLevel.ProductLevelId.ToString();
            this.ddlInv.Items.Add(nameInvItem);
            this.ddlInvHistory.Items.Add(nameInvItem);
        }

        // defaultInv must be one of the added values, because DropDownList rejects a SelectedValue
        // that is not among its items.
        ddlInv.SelectedValue = defaultInv.ToString();
        ddlInvHistory.SelectedValue = defaultInv.ToString();
    }

    /// <summary>
    /// Loads four groups of texts from Resources\Language_03.xml for langId. Entry n of group g
    /// goes to the label lbl_g_n.
    /// </summary>
    protected void Translate()
    {
        string file_name = "Language_03.xml";
        string folder_path = Request.PhysicalApplicationPath;
        folder_path = folder_path + "\\Resources\\" + file_name;

        System.Collections.Generic.List<pRoMiSeLanguage.Language_Data> list = new System.Collections.Generic.List<pRoMiSeLanguage.Language_Data>();
        list = pRoMiSeLanguage.pRoMiSeLanguage.ListLangInfo(20003, 1, -1, langId, folder_path);

        int count = 1;
        foreach (pRoMiSeLanguage.Language_Data ld in list)
        {
            try
            {
                // A missing label or a failed cast throws before count++, and the empty catch
                // swallows it. The counter then stays stuck: if lbl_1_5 did not exist, entry 5 and
                // every later entry in that group would all try lbl_1_5 and be dropped.
                System.Web.UI.WebControls.Label lbl = (System.Web.UI.WebControls.Label)this.FindControl("lbl_1_" + count);
                lbl.Text = ld.Lang;
                count++;
            }
            catch { }
        }

        ////set Message
        list = pRoMiSeLanguage.pRoMiSeLanguage.ListLangInfo(20003, 2, -1, langId, folder_path);

        count = 1;
        foreach (pRoMiSeLanguage.Language_Data ld in list)
        {
            try
            {
                System.Web.UI.WebControls.Label lbl = (System.Web.UI.WebControls.Label)this.FindControl("lbl_2_" + count);
                lbl.Text = ld.Lang;
                count++;
            }
            catch { }
        }

        ////set Table Header
        list = pRoMiSeLanguage.pRoMiSeLanguage.ListLangInfo(20003, 3, -1, langId, folder_path);

        count = 1;
        foreach (pRoMiSeLanguage.Language_Data ld in list)
        {
            try
            {
                System.Web.UI.WebControls.Label lbl = (System.Web.UI.WebControls.Label)this.FindControl("lbl_3_" + count);
                lbl.Text = ld.Lang;
                count++;
            }
            catch { }
        }

        ////set Export CSV Header
        list = pRoMiSeLanguage.pRoMiSeLanguage.ListLangInfo(20003, 4, -1, langId, folder_path);

        count = 1;
        foreach (pRoMiSeLanguage.Language_Data ld in list)
        {
            try
            {
                System.Web.UI.WebControls.Label lbl = (System.Web.UI.WebControls.Label)this.FindControl("lbl_4_" + count);
                lbl.Text = ld.Lang;
                count++;
            }
            catch { }
        }

    }

    /// <summary>
    /// Runs before Page_Load, so langId is parsed here first to let Translate pick the right
    /// language. A non-numeric LangID makes int.Parse throw, because nothing here catches it.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        if (Request.Params.Get("LangID") != null)
        {
            langId = int.Parse(Request.Params.Get("LangID"));
        }
        Translate();
    }


}
