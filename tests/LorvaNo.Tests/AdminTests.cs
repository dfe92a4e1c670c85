using System.Data.Common;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Bunit;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;
using LorvaNo.Infrastructure.Services;
using LorvaNo.SharedUI.Pages.Admin;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using static LorvaNo.Tests.WebFactoryExtensions;

namespace LorvaNo.Tests;

/// <summary>
/// The admin pages rendered with bUnit over the web server's own service registrations (a scope of
/// WebFactory), and the admin API over HTTP.
/// </summary>
public class AdminTests(WebFactory factory) : IClassFixture<WebFactory>
{
    /// <summary>
    /// Clicks the first button in document order whose text contains the given text; a partial
    /// match counts, so "Save" picks whichever button containing that word comes first, and no
    /// match throws from First and fails the test.
    /// </summary>
    private static void Click<T>(IRenderedComponent<T> page, string text) where T : Microsoft.AspNetCore.Components.IComponent =>
        page.FindAll("button").First(b => b.TextContent.Contains(text)).Click();

    /// <summary>
    /// Takes the factory as a parameter so the payout test can read through its derived factory's
    /// services too.
    /// </summary>
    private static async Task<TResult> Fresh<TResult>(WebApplicationFactory<Program> app, Func<ApplicationDbContext, Task<TResult>> read)
    {
        using var scope = app.Services.CreateScope();
        return await read(scope.ServiceProvider.GetRequiredService<ApplicationDbContext>());
    }

    private async Task<Career> AddCareerAsync(string name, int constituencyId, decimal coins = 0, string ifsc = "HDFC0001234", string? code = null)
    {
        var tag = Guid.NewGuid().ToString("N")[..6];
        return await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<Career>>().AddAsync(new Career
        {
            Name = name, Email = $"{tag}@jobs.example", PhoneNo = "9847012345", Gender = "Female", AppliedFor = "Sales",
            EducationalQualification = "BCom", ProfossionalQualification = "-", Experience = "2 years", Address = "Kochi",
            StateId = 32, DistrictId = 1, AssemblyConstituencyId = constituencyId, CoinBalance = coins,
            IsActive = code != null, DiscountCode = code, IfscCode = ifsc, BankAccountNumber = "501000" + tag.Length
        }));
    }

    [Fact]
    public async Task Approving_a_career_makes_an_Employee_login_and_marks_the_constituency_occupied()
    {
        var career = await AddCareerAsync("Meera Nair", constituencyId: 5);
        string password;
        using (var scope = factory.Services.CreateScope())
        await using (var pages = Pages(scope.ServiceProvider))
        {
            var page = pages.Render<EditCareer>(p => p.Add(x => x.Id, career.Id));
            // Ticking the checkbox activates the career; after that the last input holds the
            // password the page proposes, which is kept to sign in with later.
            page.Find("input[type=checkbox]").Change(true);
            password = page.FindAll("input").Last().GetAttribute("value")!;
            Assert.NotEqual($"345@meer#{career.Id}", password);
            // A password Identity refuses: nothing is saved, and the page says why.
            page.FindAll("input").Last().Change("abc");
            page.Find("form").Submit();
            page.WaitForAssertion(() => Assert.Contains("Passwords must be at least 4 characters.", page.Markup));
            // The refused submit must leave the career inactive in the database, not only show the
            // message.
            Assert.False((await Fresh(factory, db => db.Career.SingleAsync(c => c.Id == career.Id))).IsActive);
            // Putting the proposed password back and submitting again is the save whose effects
            // are checked below.
            page.FindAll("input").Last().Change(password);
            page.Find("form").Submit();
        }

        var saved = await Fresh(factory, db => db.Career.SingleAsync(c => c.Id == career.Id));
        Assert.True(saved.IsActive);
        // The expected code joins the first four letters of the name in capitals, the career id
        // and the last three digits of the phone 9847012345; for id 42 that is MEER42345.
        Assert.Equal($"MEER{career.Id}345", saved.DiscountCode);
        // The password is not kept in plain text on the career row after approval, nor, as checked
        // below, on the Identity user.
        Assert.Null(saved.EmployeePassword);
        Assert.True(await Fresh(factory, db => db.AssemblyConstituencies.Where(a => a.Id == 5).Select(a => a.IsOccupaid).SingleAsync()));
        await factory.InScopeAsync(async sp =>
        {
            var users = sp.GetRequiredService<UserManager<ApplicationUser>>();
            // ApplicationUserId links the career to the Identity user that approval created, which
            // must hold the Employee role.
            var user = await users.FindByIdAsync(saved.ApplicationUserId!);
            Assert.True(await users.IsInRoleAsync(user!, "Employee"));
            Assert.Null(user!.PWord);
        });
        // The generated password signs the new employee in.
        await factory.SignedInClientAsync(saved.EmployeeUserName!, password);

        // Opened again: the saved code is kept, and a refused new password leaves the login as it was.
        await Fresh(factory, db => db.Career.Where(c => c.Id == career.Id).ExecuteUpdateAsync(c => c.SetProperty(x => x.DiscountCode, "MEERA5")));
        using (var scope = factory.Services.CreateScope())
        await using (var pages = Pages(scope.ServiceProvider))
        {
            var page = pages.Render<EditCareer>(p => p.Add(x => x.Id, career.Id));
            // The code was changed directly in the database, so seeing MEERA5 shows the page loads
            // the stored code instead of making a new one.
            Assert.Contains("MEERA5", page.FindAll("input").Select(i => i.GetAttribute("value")));
            page.FindAll("input").Last().Change("abc");
            page.Find("form").Submit();
            page.WaitForAssertion(() => Assert.Contains("Passwords must be at least 4 characters.", page.Markup));
        }
        // The first password still works, so the refused change left the Identity login as it was.
        await factory.SignedInClientAsync(saved.EmployeeUserName!, password);
    }

    [Fact]
    public async Task A_career_promoted_to_team_leader_gets_a_login_and_allocated_constituencies()
    {
        var career = await AddCareerAsync("Arjun Menon", constituencyId: 6);
        string userId;
        using (var scope = factory.Services.CreateScope())
        await using (var pages = Pages(scope.ServiceProvider))
        {
            var page = pages.Render<TeamLeaders>();
            // The promotion is driven through the form: the career is picked in the last select,
            // then a username and the last password field are filled before promoting.
            Click(page, "Assign from Careers");
            page.FindAll("select").Last().Change(career.Id.ToString());
            page.Find("input[placeholder=username]").Change("arjun.lead");
            page.FindAll("input[type=password]").Last().Change("arjun-pass");
            Click(page, "Promote to TeamLeader");
            page.WaitForAssertion(() => Assert.Contains("promoted to Team Leader successfully", page.Markup));

            var promoted = await Fresh(factory, db => db.Career.SingleAsync(c => c.Id == career.Id));
            userId = promoted.ApplicationUserId!;
            Assert.Null(promoted.EmployeePassword);
            // The row is found by the career's unique email, and its Allocate button opens the
            // constituency picker.
            page.FindAll("tr").First(r => r.TextContent.Contains(career.Email)).QuerySelectorAll("button")
                .First(b => b.TextContent.Contains("Allocate")).Click();
            // Typing in the search box narrows the list so the first checkbox is the named
            // constituency; each one is ticked in turn before saving.
            page.Find("input[placeholder='🔍 Search constituency...']").Input("Varkala");
            page.Find("input[type=checkbox]").Change(true);
            page.Find("input[placeholder='🔍 Search constituency...']").Input("Attingal");
            page.Find("input[type=checkbox]").Change(true);
            Click(page, "Save Allocations");
            page.WaitForAssertion(() => Assert.Contains("Total allocated: 2", page.Markup));
        }

        await factory.InScopeAsync(async sp =>
        {
            // The user found by the chosen username must be the one the career now points to, hold
            // the TeamLead role and keep no plain password.
            var user = await sp.GetRequiredService<UserManager<ApplicationUser>>().FindByNameAsync("arjun.lead");
            Assert.Equal(userId, user!.Id);
            Assert.Null(user.PWord);
            Assert.True(await sp.GetRequiredService<UserManager<ApplicationUser>>().IsInRoleAsync(user, "TeamLead"));
        });
        var allotted = await Fresh(factory, db => db.TeamLeaderConstituencies.Where(t => t.TeamLeadUserId == userId)
            .Select(t => t.AssemblyConstituencyId).OrderBy(id => id).ToListAsync());
        // Allocations are stored by constituency id; in the seeded data Varkala and Attingal have
        // ids 1 and 2.
        Assert.Equal(new[] { 1, 2 }, allotted);
    }

    [Fact]
    public async Task The_sales_report_totals_paid_sales_and_attributes_them_by_discount_code()
    {
        var asha = await AddCareerAsync("Asha", 7, code: "ASHA7");
        var ravi = await AddCareerAsync("Ravi", 8, code: "RAVI8");
        await factory.InScopeAsync(async sp =>
        {
            var orders = sp.GetRequiredService<IRepository<Order>>();
            // Only the two paid orders with a Full licence should count; the Demo, Completed and
            // Pending rows must be left out, and "asha7 " checks that codes match despite case and
            // a trailing space.
            foreach (var (code, status, licence, total, payable, commission) in new[]
            {
                ("asha7 ", OrderStatus.Paid, "Full", 1000m, 900m, 100m),
                ("RAVI8", OrderStatus.Paid, "Full", 500m, 450m, 50m),
                ("ASHA7", OrderStatus.Paid, "Demo", 300m, 300m, 30m),
                ("ASHA7", OrderStatus.Completed, "Full", 700m, 700m, 70m),
                ("ASHA7", OrderStatus.Pending, "Full", 200m, 200m, 20m),
            })
                await orders.AddAsync(new Order { DiscountCode = code, Status = status, LicenseType = licence, ProductId = 1,
                    TotalAmount = total, PayableAmount = payable, CommissionAmount = commission, CreatedAt = DateTime.UtcNow });
        });

        using var scope = factory.Services.CreateScope();
        await using var pages = Pages(scope.ServiceProvider);
        var page = pages.Render<SalesReport>();
        // Reads the five summary cards after the first, with all whitespace removed, so "Total
        // Sales ₹1,500.00" compares as TotalSales₹1,500.00.
        string[] Cards() => page.FindAll(".card").Skip(1).Take(5).Select(c => string.Concat(c.TextContent.Where(ch => !char.IsWhiteSpace(ch)))).ToArray();

        // Sales 1000 + 500 = 1500, collected 900 + 450 = 1350, commission 100 + 50 = 150, and net
        // balance 1350 − 150 = 1200, over 2 orders.
        page.WaitForAssertion(() => Assert.Equal(new[] { "TotalSales₹1,500.00", "TotalCollected₹1,350.00", "Commissions₹150.00",
            "Balance(Net)₹1,200.00", "OrderCount2" }, Cards()));
        page.FindAll("select").Last().Change(asha.Id.ToString());
        Click(page, "Apply");
        // Filtered to Asha's career, only her order coded "asha7 " remains: 1000 sales, 900
        // collected, 100 commission, 800 net.
        page.WaitForAssertion(() => Assert.Equal(new[] { "TotalSales₹1,000.00", "TotalCollected₹900.00", "Commissions₹100.00",
            "Balance(Net)₹800.00", "OrderCount1" }, Cards()));
        Assert.NotEqual(asha.Id, ravi.Id);

        // Reset shows All States again.
        page.FindAll("select")[0].Change("32");
        Assert.Equal("32", page.FindAll("select")[0].GetAttribute("value"));
        Click(page, "Reset");
        page.WaitForAssertion(() => Assert.Equal("", page.FindAll("select")[0].GetAttribute("value") ?? ""));
    }

    [Fact]
    public async Task Paying_all_commission_goes_through_the_payout_stand_in_and_updates_ledger_and_balance()
    {
        // The payout client reaches the stand-in that this test server maps, and database calls
        // take time as on SQL Server, so the page's parallel payouts overlap on its one context.
        WebApplicationFactory<Program>? app = null;
        // WithWebHostBuilder makes a second server with its own services. The handler lambda reads
        // app, which is assigned once this call returns, and runs when the payout HttpClient is
        // built. The client's requests therefore go in-process to this same server's stub routes
        // instead of the network.
        app = factory.WithWebHostBuilder(builder =>
        {
            builder.UseSetting("Razorpay:ApiBaseUrl", "http://localhost/razorpayx-stub/");
            builder.ConfigureServices(services =>
            {
                services.AddHttpClient<IRazorpayPayoutService, RazorpayPayoutService>()
                    .ConfigurePrimaryHttpMessageHandler(() => app!.Server.CreateHandler());
                services.ConfigureDbContext<ApplicationDbContext>(options => options.AddInterceptors(new DatabaseLatency()));
            });
        });
        using var _ = app;
        var paid = new[] { await AddCareerAsync("Nila", 9, 150m, code: "NILA9"), await AddCareerAsync("Joseph", 10, 275.5m, code: "JOSE10") };
        var refused = await AddCareerAsync("Bad Bank", 11, 80m, ifsc: "NOTANIFSC", code: "BADB11");

        using (var scope = app.Services.CreateScope())
        await using (var pages = Pages(scope.ServiceProvider))
        {
            var page = pages.Render<EmployeeCommission>();
            page.WaitForAssertion(() => Assert.Contains("Pay All via Razorpay", page.Markup));
            Click(page, "Pay All via Razorpay");
            page.WaitForAssertion(() => Assert.Contains("Failed for Bad Bank", page.Markup));
            Assert.Contains("Invalid IFSC Code", page.Markup);
        }

        var careers = await Fresh(app, db => db.Career.AsNoTracking().ToDictionaryAsync(c => c.Id));
        var ledger = await Fresh(app, db => db.LedgerLogs.AsNoTracking().Where(l => l.TranType == "Payout").ToListAsync());
        foreach (var career in paid)
        {
            Assert.Equal(0m, careers[career.Id].CoinBalance);
            Assert.False(careers[career.Id].IsPayoutProcessing);
            Assert.StartsWith("fa_", careers[career.Id].RazorpayFundAccountId);
            var entry = Assert.Single(ledger, l => l.Amount == -career.CoinBalance);
            Assert.StartsWith("pout_", entry.TranCode);
        }
        // The failed payout keeps its 80 coins, must still clear the processing flag and writes no
        // ledger entry.
        Assert.Equal(80m, careers[refused.Id].CoinBalance);
        Assert.False(careers[refused.Id].IsPayoutProcessing);
        Assert.DoesNotContain(ledger, l => l.Amount == -80m);

        // The app's payout client reads the ids back as JSON strings.
        var admin = app.CreateClient();
        // Only the Authorization header comes from a bearer client of the base factory; the
        // request itself goes to the derived server, which must accept that token.
        admin.DefaultRequestHeaders.Authorization = (await factory.BearerClientAsync(AdminEmail, AdminPassword)).DefaultRequestHeaders.Authorization;
        var contact = await (await admin.PostAsJsonAsync("/api/payouts/contact", careers[paid[0].Id])).Content.ReadFromJsonAsync<string>();
        Assert.StartsWith("cont_", contact);
    }

    [Fact]
    public async Task Geo_manage_edits_a_state_and_imports_districts_and_constituencies_from_excel()
    {
        using var scope = factory.Services.CreateScope();
        await using var pages = Pages(scope.ServiceProvider);
        var page = pages.Render<GeoManage>();
        page.WaitForAssertion(() => Assert.Contains("Kerala", page.Markup));

        // The first button in Goa's row opens its edit form; its last input takes the YouTube
        // video code checked at the end.
        page.FindAll("tr").First(r => r.TextContent.Contains("Goa")).QuerySelector("button")!.Click();
        page.FindAll("input").Last().Change("abc123XYZ_-");
        Click(page, "Save");
        page.WaitForAssertion(() => Assert.Contains("State updated successfully.", page.Markup));

        // Switches to a tab, hands the bytes to the first InputFile on the page under the given
        // file name, and presses the import button.
        void Import(string tab, string file, byte[] content)
        {
            Click(page, tab);
            page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(content, file));
            Click(page, "Upload & Import");
        }
        // Bytes that are not a workbook must produce an error message on the page.
        Import("Upload Districts", "wrong.xlsx", Encoding.UTF8.GetBytes("not a workbook"));
        page.WaitForAssertion(() => Assert.Contains("Error:", page.Markup));
        // The header row is not counted. Kerala and "goa" are found, the second despite its case,
        // and Atlantis matches no state, giving 2 saved and 1 skipped; later checks show Panaji
        // landed under Goa.
        Import("Upload Districts", "districts.xlsx", Xlsx(["SL", "State Name", "District Name"], ["1", "Kerala", "Wayanad South"], ["2", "goa", "Panaji"], ["3", "Atlantis", "Nowhere"]));
        page.WaitForAssertion(() => Assert.Contains("Districts imported: 2 saved, 1 skipped.", page.Markup));
        // Panaji was just imported, so its constituency is saved, while Gotham matches no district
        // and is skipped.
        Import("Upload Constituencies", "acs.xlsx", Xlsx(["SL", "District Name", "Constituency Name"], ["1", "Panaji", "Panaji Central"], ["2", "Gotham", "Nowhere"]));
        page.WaitForAssertion(() => Assert.Contains("Constituencies imported: 1 saved, 1 skipped.", page.Markup));

        Assert.Equal("abc123XYZ_-", await Fresh(factory, db => db.States.Where(s => s.Name == "Goa").Select(s => s.YoutubeVideoCode).SingleAsync()));
        var panaji = await Fresh(factory, db => db.Districts.SingleAsync(d => d.Name == "Panaji"));
        Assert.Equal(await Fresh(factory, db => db.States.Where(s => s.Name == "Goa").Select(s => s.Id).SingleAsync()), panaji.StateId);
        // A district imported under Kerala is expected with StateId 32 in this data.
        Assert.True(await Fresh(factory, db => db.Districts.AnyAsync(d => d.Name == "Wayanad South" && d.StateId == 32)));
        Assert.True(await Fresh(factory, db => db.AssemblyConstituencies.AnyAsync(a => a.Name == "Panaji Central" && a.DistrictId == panaji.Id)));
    }

    [Fact]
    public async Task The_app_adds_a_product_with_an_uploaded_file()
    {
        var admin = await factory.BearerClientAsync(AdminEmail, AdminPassword);
        var content = new MultipartFormDataContent { { new ByteArrayContent("MZ-installer"u8.ToArray()), "file", "setup.exe" } };
        var upload = await (await admin.PostAsync("/api/products/upload", content)).Content.ReadFromJsonAsync<UploadFileResult>();
        try
        {
            // The server stores the upload under a new GUID name, keeping only the .exe extension,
            // and serves it back from /Uploads.
            Assert.Matches("^/Uploads/[0-9a-f-]{36}\\.exe$", upload!.Url);
            Assert.Equal("MZ-installer", await factory.CreateClient().GetStringAsync(upload.Url));

            // The admin saves the product through the generic data API, and an anonymous client
            // reads it back.
            var saved = await (await admin.PostAsJsonAsync("/api/data/Product", new Product { Name = "Ledger Lite", Code = "LL1", Price = 750m, FileUrl = upload.Url }))
                .Content.ReadFromJsonAsync<Product>();
            var read = await factory.CreateClient().GetFromJsonAsync<Product>($"/api/data/Product/{saved!.Id}");
            Assert.Equal(("Ledger Lite", 750m, upload.Url), (read!.Name, read.Price, read.FileUrl));
        }
        finally
        {
            // The upload lands in the real web root, so it is removed whether or not the asserts
            // pass.
            File.Delete(Path.Combine(factory.Services.GetRequiredService<IWebHostEnvironment>().WebRootPath, upload!.Url.TrimStart('/')));
        }

        // On the web, two products' installers of the same name are both kept.
        var name = $"same-{Guid.NewGuid():N}.exe";
        using (var scope = factory.Services.CreateScope())
        await using (var pages = Pages(scope.ServiceProvider))
        {
            // EditProduct calls the server through ApiService, so one backed by a test-server
            // client is registered in the bUnit container first.
            pages.Services.AddSingleton(new LorvaNo.SharedUI.Services.ApiService(factory.CreateClient(), new()));
            foreach (var (id, installer) in new[] { (1, "first"), (2, "second") })
            {
                // Two products get installers with the same file name, and rendering each page and
                // uploading is all that is done before checking the disk.
                var page = pages.Render<EditProduct>(p => p.Add(x => x.Id, id));
                page.FindComponents<InputFile>().Last().UploadFiles(InputFileContent.CreateFromText(installer, name));
            }
        }
        var uploads = Path.Combine(factory.Services.GetRequiredService<IWebHostEnvironment>().WebRootPath, "Uploads");
        // Both files must be kept; since they share a name, each sits in its own folder under
        // Uploads, hence the search through subfolders.
        var kept = Directory.GetFiles(uploads, name, SearchOption.AllDirectories);
        Assert.Equal(new[] { "first", "second" }, kept.Select(File.ReadAllText).Order());
        // Each kept file's folder is deleted with it, again in the real web root.
        foreach (var file in kept) Directory.Delete(Path.GetDirectoryName(file)!, true);
    }

    [Fact]
    public async Task The_data_api_keeps_to_the_roles_of_the_pages_that_use_it()
    {
        var anonymous = factory.CreateClient();
        // Anonymous callers may read states but may neither read orders nor add products.
        Assert.Equal(HttpStatusCode.OK, (await anonymous.GetAsync("/api/data/State")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("/api/data/Order")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.PostAsJsonAsync("/api/data/Product", new Product { Name = "x" })).StatusCode);
        // Anyone may post a job application, but only the applicant's own fields are kept:
        // constituency 3 stays, while the posted active flag, code and 99999 coins come back as
        // false, null and 0.
        var applied = await anonymous.PostAsJsonAsync("/api/data/Career", new Career { Name = "Web Applicant", Email = "w@jobs.example", StateId = 32, DistrictId = 1,
            AssemblyConstituencyId = 3, IsActive = true, DiscountCode = "FREE", CoinBalance = 99999 });
        var application = (await applied.Content.ReadFromJsonAsync<Career>())!;
        Assert.True(application.Id > 0);
        Assert.Equal((3, false, null, 0m), (application.AssemblyConstituencyId, application.IsActive, application.DiscountCode, application.CoinBalance));

        var teamLead = await factory.BearerClientAsync(TeamLeadEmail, TeamLeadPassword);
        // A signed-in team lead gets 403 rather than 401, being known but lacking the role for
        // careers; it may read and update a constituency but not delete one.
        Assert.Equal(HttpStatusCode.Forbidden, (await teamLead.GetAsync("/api/data/Career")).StatusCode);
        var constituency = await teamLead.GetFromJsonAsync<AssemblyConstituency>("/api/data/AssemblyConstituency/12");
        constituency!.IsOccupaid = true;
        Assert.Equal(HttpStatusCode.OK, (await teamLead.PutAsJsonAsync("/api/data/AssemblyConstituency", constituency)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await teamLead.DeleteAsync("/api/data/AssemblyConstituency/12")).StatusCode);

        var admin = await factory.BearerClientAsync(AdminEmail, AdminPassword);
        var users = await admin.GetStringAsync("/api/data/ApplicationUser");
        Assert.Contains(AdminEmail, users);
        // The user list must not include the Identity password hash field.
        Assert.DoesNotContain("passwordHash", users);
        Assert.DoesNotContain("<ADMIN_PASSWORD>", users);
        var coreCount = await admin.GetFromJsonAsync<CoreCount>("/api/corecount");
        coreCount!.Count = 9;
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("/api/corecount", coreCount)).StatusCode);
        Assert.Equal(9, (await admin.GetFromJsonAsync<CoreCount>("/api/corecount"))!.Count);
        // The app's client reports a refused read instead of a zero count.
        await Assert.ThrowsAsync<HttpRequestException>(() => new LorvaNo.SharedUI.Services.ApiCoreCountRepository(anonymous).GetOrCreateCoreCountAsync());
    }

    /// <summary>
    /// SQLite finishes its "async" calls at once; a real server answers later.
    /// </summary>
    private class DatabaseLatency : DbCommandInterceptor
    {
        /// <summary>
        /// Only queries read through the async reader path are delayed, by 10 ms each; returning
        /// the result unchanged lets the command then run as usual.
        /// </summary>
        public override async ValueTask<InterceptionResult<DbDataReader>> ReaderExecutingAsync(DbCommand command, CommandEventData eventData,
            InterceptionResult<DbDataReader> result, CancellationToken cancellationToken = default)
        {
            await Task.Delay(10, cancellationToken);
            return result;
        }
    }

    /// <summary>
    /// The smallest .xlsx that Excel readers accept: one sheet of inline-string cells.
    /// </summary>
    private static byte[] Xlsx(params string[][] rows)
    {
        const string Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        // Row index r becomes row r+1, and each cell's reference is its column letter plus row
        // number, so row index 1, column index 2 is C2; letters come from 'A' + index, covering 26
        // columns. Cell text is XML-escaped and stored inline, so no shared-strings part is
        // needed.
        var sheet = string.Concat(rows.Select((row, r) => $"<row r=\"{r + 1}\">" + string.Concat(row.Select((cell, c) =>
            $"<c r=\"{(char)('A' + c)}{r + 1}\" t=\"inlineStr\"><is><t>{System.Security.SecurityElement.Escape(cell)}</t></is></c>")) + "</row>"));
        // The five parts are the content types, the package link to the workbook, the workbook
        // listing one sheet, its link to that sheet, and the sheet data.
        var parts = new Dictionary<string, string>
        {
            ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
            ["_rels/.rels"] = $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{Rel}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
            ["xl/workbook.xml"] = $"<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"{Rel}\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
            ["xl/_rels/workbook.xml.rels"] = $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{Rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
            ["xl/worksheets/sheet1.xml"] = $"<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>{sheet}</sheetData></worksheet>",
        };
        using var stream = new MemoryStream();
        // The inner using disposes the archive before ToArray because a zip's central directory is
        // written only on dispose; MemoryStream.ToArray still works after the archive has closed
        // the stream.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            foreach (var (name, xml) in parts)
                using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                    writer.Write(xml);
        return stream.ToArray();
    }
}
