/*
 * Runs the seeder and the repositories inside one DI scope of the shared WebFactory and checks
 * what they write to the database. Each test first calls CreateClient so the host is built, then
 * InScopeAsync hands the body a scoped provider. factory.Db returns that scope's DbContext, so
 * repository writes and direct queries share one context. ChangeTracker.Clear between a write and
 * a read makes the assertions load rows from the database rather than reuse tracked instances. The
 * voucher test follows a receipt from saving, through per-employee numbering, to an update sent
 * with a detached entry.
 */
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace LorvaNo.Tests;

public class DataLayerTests(WebFactory factory) : IClassFixture<WebFactory>
{
    [Fact]
    public async Task Seeder_creates_roles_users_and_team_lead_constituencies_once()
    {
        // CreateClient is called only to build and start the host; the client itself is discarded.
        factory.CreateClient();
        await factory.InScopeAsync(async sp =>
        {
            var users = sp.GetRequiredService<UserManager<ApplicationUser>>();
            var roles = sp.GetRequiredService<RoleManager<IdentityRole>>();
            var db = factory.Db(sp);
            // SeedAsync runs here on a database the host has already started with. The exact
            // counts below would fail if a repeated run added roles, users or constituency links.
            await ApplicationDbSeeder.SeedAsync(users, roles, db);

            Assert.Equal(new[] { "Admin", "Customer", "Employee", "TeamLead" }, db.Roles.Select(r => r.Name).OrderBy(n => n).ToArray());
            foreach (var (email, role) in new[] { ("admin@lorvano.example", "Admin"), ("employee@lorvano.example", "Employee"), ("teamlead@lorvano.example", "TeamLead") })
            {
                var user = await users.FindByEmailAsync(email);
                Assert.NotNull(user);
                Assert.True(await users.IsInRoleAsync(user, role));
            }
            Assert.Equal(3, db.Users.Count());
            // No seeded user keeps a value in PWord.
            Assert.All(db.Users, u => Assert.Null(u.PWord));
            var teamLead = await users.FindByEmailAsync("teamlead@lorvano.example");
            var ids = db.TeamLeaderConstituencies.Where(t => t.TeamLeadUserId == teamLead!.Id).Select(t => t.AssemblyConstituencyId).OrderBy(i => i).ToArray();
            // The team lead gets exactly these eleven constituency ids, and the total of 11 below
            // shows no other user has links.
            Assert.Equal(new[] { 31, 32, 33, 34, 35, 36, 37, 38, 39, 62, 100 }, ids);
            Assert.Equal(11, db.TeamLeaderConstituencies.Count());
        });
    }

    [Fact]
    public async Task OrderRepository_lists_a_users_orders_newest_first_with_details()
    {
        factory.CreateClient();
        await factory.InScopeAsync(async sp =>
        {
            var db = factory.Db(sp);
            // Two orders for order-user, two days apart, plus one for another user that must not
            // appear in the results; only the newer order gets an item.
            var older = new Order { UserId = "order-user", ProductId = 1, LicenseType = "Lifetime", Status = OrderStatus.Completed, CreatedAt = DateTime.UtcNow.AddDays(-2) };
            var newer = new Order { UserId = "order-user", ProductId = 2, LicenseType = "Lifetime", Status = OrderStatus.Completed, CreatedAt = DateTime.UtcNow };
            newer.Items.Add(new OrderItem { ProductId = 2 });
            db.Orders.AddRange(older, newer, new Order { UserId = "someone-else", ProductId = 3, LicenseType = "Lifetime", CreatedAt = DateTime.UtcNow });
            await db.SaveChangesAsync();
            // Clearing the tracker makes the repository load fresh entities, so Product and Items
            // must come from its own includes.
            db.ChangeTracker.Clear();

            var repo = sp.GetRequiredService<IOrderRepository>();
            var orders = (await repo.GetOrdersByUserIdAsync("order-user")).ToList();
            // Ids are assigned by SaveChangesAsync; newest first means newer.Id comes before
            // older.Id.
            Assert.Equal(new[] { newer.Id, older.Id }, orders.Select(o => o.Id).ToArray());
            // ProductId 2 must load with the name "Fitness Tracking App", which relies on that
            // seeded product row.
            Assert.Equal("Fitness Tracking App", orders[0].Product!.Name);

            var detailed = await repo.GetOrderWithDetailsAsync(newer.Id);
            Assert.Single(detailed!.Items);
            await repo.UpdateOrderStatusAsync(newer.Id, OrderStatus.Paid);
            db.ChangeTracker.Clear();
            // Reading after Clear confirms the Paid status was saved to the database, not only set
            // on a tracked entity.
            Assert.Equal(OrderStatus.Paid, (await db.Orders.FindAsync(newer.Id))!.Status);
        });
    }

    [Fact]
    public async Task PricingRepository_returns_plans_with_their_features()
    {
        factory.CreateClient();
        await factory.InScopeAsync(async sp =>
        {
            // The plans are sorted by Id here because the repository's own order isn't checked;
            // the seeded plans carry 6, 7 and 7 features.
            var plans = (await sp.GetRequiredService<IPricingRepository>().GetPlansWithFeaturesAsync()).OrderBy(p => p.Id).ToList();
            Assert.Equal(new[] { "Starter", "Professional", "Enterprise" }, plans.Select(p => p.Name).ToArray());
            Assert.Equal(new[] { 6, 7, 7 }, plans.Select(p => p.Features.Count).ToArray());
        });
    }

    [Fact]
    public async Task CoreCountRepository_creates_the_counter_once()
    {
        factory.CreateClient();
        await factory.InScopeAsync(async sp =>
        {
            var repo = sp.GetRequiredService<ICoreCountRepository>();
            var first = await repo.GetOrCreateCoreCountAsync();
            first.Count = 5;
            await repo.UpdateCoreCountAsync(first);
            var again = await repo.GetOrCreateCoreCountAsync();
            // The second call returns the same row with the saved count of 5, and the table still
            // holds a single counter.
            Assert.Equal(first.Id, again.Id);
            Assert.Equal(5, again.Count);
            Assert.Equal(1, factory.Db(sp).CoreCount.Count());
        });
    }

    [Fact]
    public async Task VoucherRepo_saves_a_receipt_with_its_ledger_lines_and_settles_entries()
    {
        factory.CreateClient();
        await factory.InScopeAsync(async sp =>
        {
            var db = factory.Db(sp);
            var repo = sp.GetRequiredService<IVoucherRepo>();
            // One open sale entry of 500 owed by customer-1, which the receipt below settles.
            var owed = new LedgerLog { TranCode = "ORD-1", TranType = "Sale", TranDate = DateTime.UtcNow, Amount = 500, ApplicationUserId = "customer-1" };
            db.LedgerLogs.Add(owed);
            await db.SaveChangesAsync();

            // employee-a has no receipts yet, so the next number is 1.
            Assert.Equal(1, await repo.GetNextReceiptNoAsync("employee-a"));
            // 450 received plus 50 discount equals the 500 total, matching the owed entry.
            var header = new VoucherHdr { VoucherNo = 1, VoucherDate = DateTime.UtcNow, EmployeeId = "employee-a", CustomerId = "customer-1", ReceivedAmount = 450, DiscAmount = 50, TotalAmount = 500 };
            var result = await repo.SaveReceiptAsync(new ReceiptDTO(header, new[] { owed }, "CODE1"));
            Assert.True(result.IsSuccess, result.Message);

            db.ChangeTracker.Clear();
            // Receipt lines are narrated Receipt_{header.Id}. Ordering by TranType puts "Customer
            // Discount" before "Customer Receipt", so the amounts read -50 then -450, and each
            // line's TranCode is the voucher number as text.
            var lines = db.LedgerLogs.Where(l => l.Narration == $"Receipt_{header.Id}").OrderBy(l => l.TranType).ToList();
            Assert.Equal(new[] { "Customer Discount", "Customer Receipt" }, lines.Select(l => l.TranType).ToArray());
            Assert.Equal(new[] { -50m, -450m }, lines.Select(l => l.Amount).ToArray());
            Assert.All(lines, l => Assert.Equal("1", l.TranCode));
            var settled = await db.LedgerLogs.FindAsync(owed.Id);
            // The owed entry's narration is rewritten to Settled_{header.Id} and its IsSettiled
            // flag is set.
            Assert.Equal($"Settled_{header.Id}", settled!.Narration);
            Assert.True(settled.IsSettiled);

            // Numbering is per employee: employee-a moves on to 2 while employee-b still starts at
            // 1.
            Assert.Equal(2, await repo.GetNextReceiptNoAsync("employee-a"));
            Assert.Equal(1, await repo.GetNextReceiptNoAsync("employee-b"));

            // Employee b's receipt 1 shares the number; each receipt keeps its own lines.
            var other = new VoucherHdr { VoucherNo = 1, VoucherDate = DateTime.UtcNow, EmployeeId = "employee-b", CustomerId = "customer-2", ReceivedAmount = 70, TotalAmount = 70 };
            // This receipt settles nothing, so it writes only its own lines.
            Assert.True((await repo.SaveReceiptAsync(new ReceiptDTO(other, Array.Empty<LedgerLog>(), "CODE2"))).IsSuccess);
            // GetAsync(header.Id) still returns just the first receipt's two lines, so lines are
            // tied to the header's Id rather than to VoucherNo.
            Assert.Equal(new[] { -450m, -50m }, (await repo.GetAsync(header.Id)).ledgerLogs.Select(l => l.Amount).OrderBy(a => a).ToArray());

            // An update that settles the same entry again, sent as a detached copy.
            db.ChangeTracker.Clear();
            // The edit changes the receipt to 500 received with no discount. Exactly one -500 line
            // must remain, so the old lines are replaced and a zero discount writes no line.
            header.ReceivedAmount = 500; header.DiscAmount = 0;
            // This is a new, untracked instance carrying owed's Id, since the tracker was just
            // cleared.
            var resent = new LedgerLog { Id = owed.Id, TranCode = "ORD-1", TranType = "Sale", TranDate = owed.TranDate, Amount = 500, ApplicationUserId = "customer-1" };
            var updated = await repo.UpdateReceiptAsync(new ReceiptDTO(header, new[] { resent }, "CODE1"));
            Assert.True(updated.IsSuccess, updated.Message);
            db.ChangeTracker.Clear();
            Assert.Equal(new[] { -500m }, db.LedgerLogs.Where(l => l.Narration == $"Receipt_{header.Id}").Select(l => l.Amount).ToArray());
            // The entry settled by the first save stays settled after the update.
            Assert.True((await db.LedgerLogs.FindAsync(owed.Id))!.IsSettiled);
        });
    }
}
