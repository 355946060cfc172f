using System;
using System.Linq;
using Xunit;

// Requests to the page of the site that start.sh runs, on rows that each test inserts with a word of its own.
public class AjaxRequestTests {
    /// <summary>
    /// Eight GUID bytes, each mapped by b % 26 onto 'a' to 'z', so byte 200 gives 18, which is 's'.
    /// Lower-case letters need no URL encoding.
    /// </summary>
    private readonly string word = string.Concat(Guid.NewGuid().ToByteArray().Take(8).Select(b => (char)('a' + b % 26)));

    private static string Get(string query) {
        return new System.Net.WebClient().DownloadString("http://127.0.0.1:8080/PharmacyStoreAjaxRequest.aspx?" + query);
    }

    private static object Insert(string sql, string value) {
        using (Npgsql.NpgsqlConnection con = new Npgsql.NpgsqlConnection("Host=localhost;Database=pharmacystore;Username=pharmacystore;Password=pharmacystore")) {
            con.Open();
            Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(sql, con);
            cmd.Parameters.AddWithValue("v", value);
            return cmd.ExecuteScalar();
        }
    }

    private const string Red = "<span style='color:red'>";

    [Fact]
    public void POTermsTemplatesListsTheMatchingNames() {
        object slno = Insert("INSERT INTO PO_TERMS_TEMPLATE (POC_TEMPLATENAME) VALUES (@v) RETURNING PO_SLNO", "O'Neil & \"Net 30\" " + word);
        Assert.Contains("InsertForm('O\\u0027Neil &amp; \\&quot;Net 30\\&quot; " + word + "','" + slno + "');\">O&#39;Neil &amp; &quot;Net 30&quot; " + Red + word + "</span></a></li>", Get("Type=GetPOTermsTemplates&word=" + word));
    }

    [Fact]
    public void StoresListMatchesTheWordAndMhCodeNarrowsIt() {
        object main = Insert("INSERT INTO PHARMACY_STORE (MH_CODE, PSC_DESC) VALUES (1, @v) RETURNING ST_CODE", "Main \"A\" & " + word);
        object branch = Insert("INSERT INTO PHARMACY_STORE (MH_CODE, PSC_DESC) VALUES (2, @v) RETURNING ST_CODE", "Branch " + word);
        string all = Get("Type=GetStoresList&word=" + word);
        // The store list shows the highlighted word upper-cased, unlike the template list.
        Assert.Contains("SelectStore('Main \\&quot;A\\&quot; &amp; " + word + "','" + main + "');\">Main &quot;A&quot; &amp; " + Red + word.ToUpper() + "</span></a></li>", all);
        Assert.Contains("SelectStore('Branch " + word + "','" + branch + "')", all);
        // MhCode=2 keeps only the row inserted with MH_CODE 2.
        string narrowed = Get("Type=GetStoresList&MhCode=2&word=" + word);
        Assert.Contains("SelectStore('Branch " + word + "','" + branch + "')", narrowed);
        Assert.DoesNotContain("Main", narrowed);
    }

    [Fact]
    public void RackListCutsLongNames() {
        object code = Insert("INSERT INTO RACK (RKC_DESC) VALUES (@v) RETURNING RK_CODE", "top <shelf> " + word + " beside the window of the cold room");
        // Rack names come back title-cased, so only the word's first letter is raised in the
        // argument, while the highlighted span stays lower-case.
        string proper = "Top \\u003cShelf\\u003e " + char.ToUpper(word[0]) + word.Substring(1);
        // The visible name is cut and ends with "...", but the argument keeps the full name.
        Assert.Contains("InsertRack('" + proper + " Beside The Window Of The Cold Room','" + code + "');\">Top &lt;Shelf&gt; " + Red + word + "</span> Beside The Window Of The C...</a></li>", Get("Type=GetRackList&word=" + word));
    }

    [Fact]
    public void PoPaymentListsTheMatchingModes() {
        object code = Insert("INSERT INTO PO_PAYMENT_MODE (PMC_DESC) VALUES (@v) RETURNING PM_CODE", "cash " + word);
        // Payment modes are title-cased in the argument, like racks.
        Assert.Contains("InsertPoPayment('Cash " + char.ToUpper(word[0]) + word.Substring(1) + "','" + code + "');\">Cash " + Red + word + "</span></a></li>", Get("Type=GetPoPayment&word=" + word));
    }

    [Fact]
    public void WorkOrderItemListsTheMatchingItems() {
        object code = Insert("INSERT INTO WORK_ORDER_ITEM (ITC_DESC) VALUES (@v) RETURNING IT_CODE", "Paracetamol \"500\" " + word);
        // Only the anchor's end is matched for work order items, not a closing li.
        Assert.Contains("SelectMedicine('Paracetamol \\&quot;500\\&quot; " + word + "','" + code + "');\">Paracetamol &quot;500&quot; " + Red + word + "</span></a>", Get("Type=GetWorkOrder_Item&word=" + word));
    }

    [Fact]
    public void NoMatchGivesNoDataFoundOrAnEmptyList() {
        foreach (string type in new[] { "GetPOTermsTemplates", "GetStoresList", "GetRackList", "GetPoPayment" }) {
            // These four types answer a miss with the red notice.
            Assert.Contains(Red + "No Data Found</span>", Get("Type=" + type + "&word=" + word));
        }

        // A work order miss gives only an empty list.
        Assert.Equal("<ul>" + Environment.NewLine + "</ul>", Get("Type=GetWorkOrder_Item&word=" + word).Trim());
    }

    [Fact]
    public void AnApostropheInTheWordIsEscapedNotAnError() {
        object slno = Insert("INSERT INTO PO_TERMS_TEMPLATE (POC_TEMPLATENAME) VALUES (@v) RETURNING PO_SLNO", "O'" + word);
        object code = Insert("INSERT INTO PHARMACY_STORE (MH_CODE, PSC_DESC) VALUES (1, @v) RETURNING ST_CODE", "O'" + word);
        // Searching o' still finds O' because both sides are upper-cased.
        Assert.Contains("InsertForm('O\\u0027" + word + "','" + slno + "')", Get("Type=GetPOTermsTemplates&word=o'" + word));
        Assert.Contains("SelectStore('O\\u0027" + word + "','" + code + "')", Get("Type=GetStoresList&word=o'" + word));
    }

    [Fact]
    public void ALookUpThatThrowsIsLoggedThroughGenFunction() {
        // %00 puts a NUL character in the word, which PostgreSQL rejects in text. The page is
        // expected to return an empty body.
        Assert.Equal("", Get("Type=GetRackList&word=%00" + word).Trim());
        // Four levels up from the test binaries reaches the repository root, then src, where the
        // site's ErrorLog.txt is expected.
        string log = System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/ErrorLog.txt"));
        Assert.Matches(@"Method : GetRackList , Exception: .* Exception Path : /PharmacyStoreAjaxRequest\.aspx\?Type=GetRackList&word=%00" + word, log);
    }
}
