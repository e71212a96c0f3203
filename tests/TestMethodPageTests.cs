// Drives the site that ./site.sh test started (SITE_URL) as a browser would, and reads its database.
using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;
using Xunit;

/// <summary>
/// Each test creates rows with unique names, so the tests do not depend on what the shared database
/// already holds.
/// </summary>
public class TestMethodPageTests
{
    const string Db = "Server=localhost;Database=lims;User ID=lims;Password=lims";
    /// <summary>
    /// The cookie container carries the session cookie from SignIn into later requests, so each
    /// test stays signed in.
    /// </summary>
    readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
    { BaseAddress = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://localhost:8080") };
    /// <summary>
    /// Holds the last response body, which Post, Names and Row all read.
    /// </summary>
    string page = "";

    async Task Get(string path) => page = await client.GetStringAsync(path);

    // Posts the last page's form back with its hidden fields and the given ones.
    async Task Post(params string[] fields)
    {
        // Gathers every hidden input, such as the view state and event validation fields, so a
        // postback is accepted; values are HTML-decoded because the page encodes them.
        var form = Regex.Matches(page, "type=\"hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        // The fields arrive as name, value pairs, so "txtUserId", "7" sets txtUserId to 7 and
        // overrides any hidden field of the same name.
        for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        // Posts to the form's own action, so a redirect to the sign-in page or back is followed by
        // URL.
        string action = Regex.Match(page, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value;
        page = await (await client.PostAsync(action, new FormUrlEncodedContent(form))).Content.ReadAsStringAsync();
    }

    async Task SignIn()
    {
        await Get("frmLogin.aspx");
        // User 7 is the id that each audit assertion below expects in the UserId column.
        await Post("txtUserId", "7", "txtUserRole", "Admin", "btnLogin", "Sign in");
    }

    /// <summary>
    /// Reads the link text of every row's lnkName in page order, giving the visible names top to
    /// bottom.
    /// </summary>
    List<string> Names() => Regex.Matches(page, "_lnkName\" href=[^>]*>([^<]*)</a>").Select(m => m.Groups[1].Value).ToList();

    // The name of a row's control, as the browser posts it.
    string Row(string name, string control) =>
        "gdvTestMethodList$" + Regex.Match(page, "_(ctl\\d+)_lnkName\" href=[^>]*>" + name + "<").Groups[1].Value + "$" + control;

    /// <summary>
    /// "N" formats the GUID as 32 hex digits, and the first twelve after "M" give a 13-character
    /// name that is unique in practice.
    /// </summary>
    static string NewName() => "M" + Guid.NewGuid().ToString("N")[..12];

    static object? Sql(string sql, params object[] values)
    {
        using var connection = new MySqlConnection(Db);
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
        return command.ExecuteScalar();
    }

    /// <summary>
    /// LAST_INSERT_ID runs on the same connection as the insert, so it returns this row's id.
    /// </summary>
    static int Insert(string name) => Convert.ToInt32(Sql("INSERT INTO tbTestMethodMaster (TestMethodNm) VALUES (@p0); SELECT LAST_INSERT_ID()", name));

    static int Count(string name) => Convert.ToInt32(Sql("SELECT COUNT(*) FROM tbTestMethodMaster WHERE TestMethodNm = @p0", name));

    // user id, category, comment and operation of the newest audit row of a record
    static object? Audit(int id) => Sql("SELECT CONCAT_WS(',', UserId, ActionCategory, ActionComment, Operation) FROM tbAuditData WHERE RecordId = @p0 ORDER BY AuditId DESC LIMIT 1", id);

    [Fact]
    public async Task SignedOutGoesToSignInAndSignedInListsTheRows()
    {
        string name = NewName();
        Insert(name);
        await Get("frmTestMethodMaster.aspx");
        // A signed-out request is answered with the sign-in form, recognized by its btnLogin
        // button.
        Assert.Contains("btnLogin", page);
        await SignIn();
        Assert.Contains(name, Names());
    }

    [Fact]
    public async Task AddSavesWithAnAuditRowAndRefusesAnExistingName()
    {
        string name = NewName();
        await SignIn();
        await Post("txtTestMethodNm", name, "btnSaveTestMethod", "Save");
        // Captured after the save, so it is the same minute as the audit row or one minute later.
        DateTime now = DateTime.Now;
        Assert.Contains("New Record Saved Successfully.", page);
        Assert.Contains(name, Names());
        int id = Convert.ToInt32(Sql("SELECT TestMethodID FROM tbTestMethodMaster WHERE TestMethodNm = @p0", name));
        // The expected value is user 7, category 1 and comment 1 for an add, with the table name
        // as the operation.
        Assert.Equal("7,1,1,tbTestMethodMaster", Audit(id));
        string date = (string)Sql("SELECT AuditDate FROM tbAuditData WHERE RecordId = @p0", id)!;
        // Accepts the current or the previous minute in MM/dd/yy HH:mm; a save at 10:59:59 read at
        // 11:00:00 stores 10:59.
        Assert.Contains(date, new[] { now.ToString("MM/dd/yy HH:mm"), now.AddMinutes(-1).ToString("MM/dd/yy HH:mm") });

        await Post("txtTestMethodNm", name, "btnSaveTestMethod", "Save");
        Assert.Contains("Record Already Exists.", page);
        Assert.Equal(1, Count(name));
    }

    [Fact]
    public async Task ViewShowsTheNameAndUpdateSavesUnlessAnotherRowHasIt()
    {
        string name = NewName(), other = NewName(), renamed = NewName();
        int id = Insert(name);
        Insert(other);
        await SignIn();
        // Posts a click on the row's name link, using the row's control name as the event target.
        await Post("__EVENTTARGET", Row(name, "lnkName"));
        Assert.Matches("value=\"" + name + "\"[^>]*name=\"txtUpdateTestMethodNm\"", page);
        // The startup script from ModalPopupExtender.Show shows that the popup was opened.
        Assert.Contains("getElementById('pnlUpdateTestMethod').style.display = 'block'", page);

        // Renaming to another row's name is refused and leaves the original row in place.
        await Post("txtUpdateTestMethodNm", other, "btnUpdate", "Update");
        Assert.Contains("Record Already Exists.", page);
        Assert.Equal(1, Count(name));

        await Post("txtUpdateTestMethodNm", renamed, "btnUpdate", "Update");
        Assert.Contains("Record Updated Successfully.", page);
        Assert.Contains(renamed, Names());
        // Category 2 and comment 2 mark an edit.
        Assert.Equal("7,2,2,tbTestMethodMaster", Audit(id));

        // Reopening the row and saving its own name succeeds, so the duplicate check does not
        // count the row being edited.
        await Post("__EVENTTARGET", Row(renamed, "lnkName"));
        await Post("txtUpdateTestMethodNm", renamed, "btnUpdate", "Update");
        Assert.Contains("Record Updated Successfully.", page);
    }

    [Fact]
    public async Task CancelClosesThePopupAndRebinds()
    {
        string name = NewName();
        Insert(name);
        await SignIn();
        await Post("__EVENTTARGET", Row(name, "lnkName"));
        string added = NewName();
        // Inserted after the page loaded, so it appears only if Cancel binds the grid again.
        Insert(added);
        await Post("btnUpdateCancel", "Cancel");
        Assert.DoesNotContain("style.display = 'block'", page);
        Assert.Contains(added, Names());
    }

    [Fact]
    public async Task DeleteRemovesTheCheckedRowsWithAuditRows()
    {
        string first = NewName(), second = NewName(), kept = NewName();
        int firstId = Insert(first), secondId = Insert(second);
        Insert(kept);
        await SignIn();
        // Checked boxes post "on", and unchecked ones are left out, as a browser does.
        await Post(Row(first, "Chk"), "on", Row(second, "Chk"), "on", "btnDeleteSpec", "Delete");
        Assert.Contains("Record Deleted Successfully.", page);
        Assert.Equal(new[] { 0, 0, 1 }, new[] { Count(first), Count(second), Count(kept) });
        Assert.Equal("7,3,3,tbTestMethodMaster", Audit(firstId));
        Assert.Equal("7,3,3,tbTestMethodMaster", Audit(secondId));

        // With no box checked, the page still reports success and deletes nothing.
        await Post("btnDeleteSpec", "Delete");
        Assert.Contains("Record Deleted Successfully.", page);
        Assert.Equal(1, Count(kept));

        // a failed audit insert is not reported as a success
        Sql("RENAME TABLE tbAuditData TO tbAuditDataAway");
        // With the audit table renamed, the audit insert fails; finally restores the table even if
        // the post throws.
        try { await Post(Row(kept, "Chk"), "on", "btnDeleteSpec", "Delete"); }
        finally { Sql("RENAME TABLE tbAuditDataAway TO tbAuditData"); }
        Assert.DoesNotContain("Record Deleted Successfully.", page);
    }

    [Fact]
    public async Task HeaderClicksSortByNameDownThenUp()
    {
        Insert(NewName());
        Insert(NewName());
        await SignIn();
        // The first click on the name header sorts descending and the second ascending, compared
        // case-insensitively.
        await Post("__EVENTTARGET", "gdvTestMethodList", "__EVENTARGUMENT", "Sort$TestMethodNm");
        Assert.Equal(Names().OrderByDescending(n => n, StringComparer.OrdinalIgnoreCase), Names());
        await Post("__EVENTTARGET", "gdvTestMethodList", "__EVENTARGUMENT", "Sort$TestMethodNm");
        Assert.Equal(Names().OrderBy(n => n, StringComparer.OrdinalIgnoreCase), Names());
    }

    [Fact]
    public async Task NextPageShowsTheRest()
    {
        string oldest = NewName();
        Insert(oldest);
        // Ten newer rows push the oldest off the first page, which relies on the list showing ten
        // rows per page, newest first.
        for (int i = 0; i < 10; i++) Insert(NewName());
        await SignIn();
        Assert.DoesNotContain(oldest, Names());
        await Post("__EVENTTARGET", "gdvTestMethodList", "__EVENTARGUMENT", "Page$2");
        Assert.Contains(oldest, Names());

        // a sorted list pages on in its sort order
        await Post("__EVENTTARGET", "gdvTestMethodList", "__EVENTARGUMENT", "Sort$TestMethodNm");
        List<string> second = Names();
        await Post("__EVENTTARGET", "gdvTestMethodList", "__EVENTARGUMENT", "Page$1");
        List<string> both = Names().Concat(second).ToList();
        // Page 2 was read before page 1, so page 1 followed by page 2 must be in descending order
        // across the break.
        Assert.Equal(both.OrderByDescending(n => n, StringComparer.OrdinalIgnoreCase), both);
    }

    [Fact]
    public async Task EachRowBoxTellsTheHeaderBox()
    {
        Insert(NewName());
        await SignIn();
        // Finds the client id of the header check box that calls SelectAll.
        string header = Regex.Match(page, "id=\"(\\w+)\" type=\"checkbox\" name=\"[^\"]*ChkAll\" onclick=\"SelectAll\\(this\\);\"").Groups[1].Value;
        Assert.NotEmpty(header);
        // Each row's box must call ChildClick with the header box id; &#39; is the HTML-encoded
        // apostrophe.
        Assert.Equal(Names().Count, Regex.Matches(page, "onclick=\"javascript:ChildClick\\(this,&#39;" + header + "&#39;\\);\"").Count);
    }
}
