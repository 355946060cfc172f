/*
 * Answers type-ahead AJAX calls for the pharmacy store screens by writing bare HTML list
 * fragments, not a full page. Page_Load reads the "Type" query value and hands the search text to
 * one of five lookup methods. Each method asks the store business layer for matching rows and
 * builds a <ul> of links that call a client-side function with the row's description and code.
 * Matches of the search text are wrapped in red spans. Any exception is logged, and that method
 * then writes nothing.
 */
using System;
using System.Web;

public partial class PharmacyStore_PharmacyStoreAjaxRequest : System.Web.UI.Page {
    protected void Page_Load(object sender, EventArgs e) {
        // A missing "word" becomes "", so the lookups never receive null. If "Type" is missing or
        // unknown, no case matches and the response body stays empty.
        string word = Request.QueryString["word"] ?? "";
        switch (Request.QueryString["Type"]) {
            case "GetPOTermsTemplates": GetPOTermsTemplates(word); break;
            case "GetStoresList": GetStoresList(word, Request.QueryString["MhCode"] ?? "", Request.QueryString["St_Code"] ?? ""); break;
            case "GetRackList": GetRackList(word); break;
            case "GetPoPayment": GetPoPayment(word); break;
            case "GetWorkOrder_Item": GetWorkOrder_Item(word); break;
        }
    }

    public void GetPOTermsTemplates(string word = "") {
        System.Data.DataTable TermsTemplateList;
        string Criteria;
        System.Text.StringBuilder strName = new System.Text.StringBuilder();
        string strCaseNoOption = "";
        Criteria = "";
        TermsTemplateList = new System.Data.DataTable();
        try {
            // Upper-casing both the column and the trimmed text makes the LIKE match
            // case-insensitive. Doubling single quotes keeps the text inside the SQL literal. For
            // example, O'Neil becomes like '%O''NEIL%'.
            Criteria = "upper(POC_TEMPLATENAME) like '%" + Microsoft.VisualBasic.Strings.UCase(Microsoft.VisualBasic.Strings.Trim(word)).Replace("'", "''") + "%'";
            TermsTemplateList = new Cylaza.Mediware.CAS.Domain.PharmacyStoreBLL().GetPOTemplatesNames(Criteria);
            if (TermsTemplateList.Rows.Count > 0) {
                strName.AppendLine("<Ul>");
            }

            foreach (System.Data.DataRow drCode in TermsTemplateList.Rows) {
                // The name is JavaScript-encoded first and then attribute-encoded. The browser
                // HTML-decodes the attribute before it parses the script, so a quote survives both
                // layers. For the label, the name is split on the escaped word without regard to
                // case, each piece is HTML-encoded, and the pieces are rejoined with a red span
                // holding the word as typed. For example, "Standard Terms" searched with "term"
                // gives "Standard <span>term</span>s". The displayed match takes the searcher's
                // casing.
                strName.AppendLine("<li><a href=\"javascript:InsertForm('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(drCode["POC_TEMPLATENAME"].ToString())) + "','" + drCode["PO_SLNO"] + "');\">" + string.Join("<span style='color:red'>" + HttpUtility.HtmlEncode(word) + "</span>", Array.ConvertAll(System.Text.RegularExpressions.Regex.Split(drCode["POC_TEMPLATENAME"].ToString(), System.Text.RegularExpressions.Regex.Escape(word), System.Text.RegularExpressions.RegexOptions.IgnoreCase), HttpUtility.HtmlEncode)) + "</a></li>");
            }

            if (TermsTemplateList.Rows.Count > 0) {
                strName.AppendLine("</Ul>");
            }
            else {
                // With zero rows, a one-item "No Data Found" list is sent, so the client still
                // receives a <ul>.
                strName.AppendLine("<Ul>");
                strName.AppendLine("<li><a><span style='color:red'>No Data Found</span></a></li>");
                strName.AppendLine("</Ul>");
            }

            Response.Write(strName.ToString());
        }
        catch (Exception ex) {
            GenFunction objGen = new GenFunction();
            // Response.Write is the last statement in the try, so after a failure the partial
            // builder content is dropped. The log records the method name and the raw request URL.
            objGen.AddToLogFile("Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " , Exception: " + ex.Message + " Exception Path : " + HttpContext.Current.Request.RawUrl, ex);
        }
    }

    public void GetStoresList(string word = "", string MhCode = "", string St_Code = "") {
        Cylaza.Mediware.CAS.Domain.PharmacyStoreBLL objBll = new Cylaza.Mediware.CAS.Domain.PharmacyStoreBLL();
        System.Data.DataTable dtList = new System.Data.DataTable();
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        string strCriteria = "";
        // The word is upper-cased but not trimmed here, unlike the template search, so leading or
        // trailing spaces take part in the LIKE match.
        strCriteria += " UPPER(PSC_DESC) like '%" + word.ToUpper().Replace("'", "''") + "%'  ";
        // This query runs before the try block. An exception from GetStore is therefore not logged
        // here and leaves Page_Load unhandled.
        dtList = objBll.GetStore(MhCode, "", strCriteria);
        try {
            if (dtList.Rows.Count > 0 & !(dtList == null)) {
                sb.AppendLine("<Ul>");
                foreach (System.Data.DataRow drCode in dtList.Rows) {
                    // The red span shows the word upper-cased, whatever casing the search text
                    // had. The split itself still ignores case.
                    sb.AppendLine("<li><a href='javascript:void(0)' onclick=\"javascript:SelectStore('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(drCode["PSC_DESC"].ToString())) + "','" + drCode["ST_CODE"] + "');\">" + string.Join("<span style='color:red'>" + HttpUtility.HtmlEncode(word.ToUpper()) + "</span>", Array.ConvertAll(System.Text.RegularExpressions.Regex.Split(drCode["PSC_DESC"].ToString(), System.Text.RegularExpressions.Regex.Escape(word), System.Text.RegularExpressions.RegexOptions.IgnoreCase), HttpUtility.HtmlEncode)) + "</a></li>");
                }

                sb.AppendLine("</Ul>");
            }
            else {
                sb.AppendLine("<Ul>");
                sb.AppendLine("<li><span style='color:red'>No Data Found</span></li>");
                sb.AppendLine("</Ul>");
            }

            Response.Write(sb.ToString());
        }
        catch (Exception ex) {
            GenFunction objGen = new GenFunction();
            // Unlike the other lookups, this log entry carries only a fixed prefix and the
            // exception message, with no method name or URL.
            objGen.AddToLogFile("PharmacyStoreAjaxRequest Options List " + ex.Message);
        }
    }

    public void GetRackList(string word = "") {
        System.Data.DataTable RackList;
        System.Text.StringBuilder strName = new System.Text.StringBuilder();
        string strCaseNoOption = "";
        RackList = new System.Data.DataTable();
        try {
            // The raw word goes straight to GetRacklist, so any filtering happens in the business
            // layer, not in a criteria string built here.
            RackList = new Cylaza.Mediware.CAS.Domain.PharmacyStoreBLL().GetRacklist(word);
            if (RackList.Rows.Count > 0) {
                strName.AppendLine("<Ul style='white-space: nowrap;'>");
                foreach (System.Data.DataRow drCode in RackList.Rows) {
                    // The client receives the full proper-cased description without trimming. The
                    // visible label is trimmed and proper-cased. If the raw value is longer than
                    // 50 characters, the label keeps its first 47 characters and adds "...", so a
                    // 60-character description shows as 50 characters. Highlighting runs on this
                    // shortened label, so a match that the cut splits or removes is not marked.
                    strName.AppendLine("<li><a href='javascript:void(0)' onclick=\"javascript:InsertRack('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Microsoft.VisualBasic.Strings.StrConv(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(drCode["RKC_DESC"]), Microsoft.VisualBasic.VbStrConv.ProperCase, 0))) + "','" + drCode["RK_CODE"] + "');\">" + string.Join("<span style='color:red'>" + HttpUtility.HtmlEncode(word) + "</span>", Array.ConvertAll(System.Text.RegularExpressions.Regex.Split(Microsoft.VisualBasic.Strings.Len(drCode["RKC_DESC"]) > 50 ? Microsoft.VisualBasic.Strings.Left(Microsoft.VisualBasic.Strings.StrConv(Microsoft.VisualBasic.Strings.Trim(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(drCode["RKC_DESC"])), Microsoft.VisualBasic.VbStrConv.ProperCase, 0), 47) + "..." : Microsoft.VisualBasic.Strings.StrConv(Microsoft.VisualBasic.Strings.Trim(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(drCode["RKC_DESC"])), Microsoft.VisualBasic.VbStrConv.ProperCase, 0), System.Text.RegularExpressions.Regex.Escape(word), System.Text.RegularExpressions.RegexOptions.IgnoreCase), HttpUtility.HtmlEncode)) + "</a></li>");
                }

                strName.AppendLine("</Ul>");
            }
            else {
                strName.AppendLine("<Ul>");
                strName.AppendLine("<li><a><span style='color:red'>No Data Found</span></a></li>");
                strName.AppendLine("</Ul>");
            }

            Response.Write(strName.ToString());
        }
        catch (Exception ex) {
            GenFunction objGen = new GenFunction();
            objGen.AddToLogFile("Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " , Exception: " + ex.Message + " Exception Path : " + HttpContext.Current.Request.RawUrl, ex);
        }
    }

    public void GetPoPayment(string word = "") {
        System.Data.DataTable PoPayment;
        System.Text.StringBuilder strName = new System.Text.StringBuilder();
        string strCaseNoOption = "";
        PoPayment = new System.Data.DataTable();
        try {
            // The payment lookup follows the same pattern as the rack list: the word goes straight
            // to the business layer, and the same display rules apply.
            PoPayment = new Cylaza.Mediware.CAS.Domain.PharmacyStoreBLL().GetPoPayment(word);
            if (PoPayment.Rows.Count > 0) {
                strName.AppendLine("<Ul style='white-space: nowrap;'>");
                foreach (System.Data.DataRow drCode in PoPayment.Rows) {
                    // PMC_DESC is proper-cased, and labels longer than 50 characters are cut to 47
                    // plus "...", as in the rack list. The client call receives the untruncated
                    // description.
                    strName.AppendLine("<li><a href='javascript:void(0)' onclick=\"javascript:InsertPoPayment('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Microsoft.VisualBasic.Strings.StrConv(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(drCode["PMC_DESC"]), Microsoft.VisualBasic.VbStrConv.ProperCase, 0))) + "','" + drCode["PM_CODE"] + "');\">" + string.Join("<span style='color:red'>" + HttpUtility.HtmlEncode(word) + "</span>", Array.ConvertAll(System.Text.RegularExpressions.Regex.Split(Microsoft.VisualBasic.Strings.Len(drCode["PMC_DESC"]) > 50 ? Microsoft.VisualBasic.Strings.Left(Microsoft.VisualBasic.Strings.StrConv(Microsoft.VisualBasic.Strings.Trim(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(drCode["PMC_DESC"])), Microsoft.VisualBasic.VbStrConv.ProperCase, 0), 47) + "..." : Microsoft.VisualBasic.Strings.StrConv(Microsoft.VisualBasic.Strings.Trim(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(drCode["PMC_DESC"])), Microsoft.VisualBasic.VbStrConv.ProperCase, 0), System.Text.RegularExpressions.Regex.Escape(word), System.Text.RegularExpressions.RegexOptions.IgnoreCase), HttpUtility.HtmlEncode)) + "</a></li>");
                }

                strName.AppendLine("</Ul>");
            }
            else {
                strName.AppendLine("<Ul>");
                strName.AppendLine("<li><a><span style='color:red'>No Data Found</span></a></li>");
                strName.AppendLine("</Ul>");
            }

            Response.Write(strName.ToString());
        }
        catch (Exception ex) {
            GenFunction objGen = new GenFunction();
            objGen.AddToLogFile("Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " , Exception: " + ex.Message + " Exception Path : " + HttpContext.Current.Request.RawUrl, ex);
        }
    }

    /// <summary>
    /// Unlike the other lookups, this one never writes a "No Data Found" item. Zero matches produce
    /// an empty &lt;ul&gt;&lt;/ul&gt;.
    /// </summary>
    public void GetWorkOrder_Item(string Word) {
        System.Data.DataTable dtShopMedicine = new System.Data.DataTable();
        System.Text.StringBuilder strSb = new System.Text.StringBuilder();
        try {
            dtShopMedicine = new Cylaza.Mediware.CAS.Domain.PharmacyStoreBLL().GetWorkOrderMedicine(Word);
            // Select() with no filter returns every row of the table in its current order. The
            // loop therefore walks the whole result as returned.
            System.Data.DataRow[] drShopMedicine = dtShopMedicine.Select();
            strSb.AppendLine("<ul>");
            foreach (System.Data.DataRow drMed in drShopMedicine) {
                // The item code is URL-encoded before it goes into the script call. The other
                // lookups insert their codes as they are. The empty <i> elements and the "Clear"
                // div follow the link inside each item.
                strSb.AppendLine("<li><a style=\"width:60%; float:left\" href='javascript:void(0)' onclick=\"javascript:SelectMedicine('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(drMed["ITC_DESC"].ToString())) + "','" + Server.UrlEncode(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(drMed["IT_CODE"])) + "');\">" + string.Join("<span style='color:red'>" + HttpUtility.HtmlEncode(Word) + "</span>", Array.ConvertAll(System.Text.RegularExpressions.Regex.Split(drMed["ITC_DESC"].ToString(), System.Text.RegularExpressions.Regex.Escape(Word), System.Text.RegularExpressions.RegexOptions.IgnoreCase), HttpUtility.HtmlEncode)) + "</a><i></i> <i style=\"padding-left:10px; float:right\"> </i><div class=\"Clear\"></div> </li>");
            }

            strSb.AppendLine("</ul>");
            Response.Write(strSb.ToString());
        }
        catch (Exception ex) {
            GenFunction objGen = new GenFunction();
            objGen.AddToLogFile("Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " , Exception: " + ex.Message + " Exception Path : " + HttpContext.Current.Request.RawUrl, ex);
        }
    }
}
