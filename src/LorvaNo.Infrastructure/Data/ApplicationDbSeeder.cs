/*
 * Seeds the identity roles, three default users and a team lead's constituency assignments, and
 * skips anything that already exists, so repeated runs add nothing twice. Roles are created first
 * because each new user is then added to one of them by name. A user joins its role only when its
 * creation succeeded, and a failed creation is not reported. Constituency rows are written only
 * when a context is passed and the team lead exists, whether it was found or just created.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using LorvaNo.Domain.Entities;

namespace LorvaNo.Infrastructure.Data
{
    public static class ApplicationDbSeeder
    {
        /// <summary>
        /// The db parameter is optional; passing null seeds only roles and users and skips the
        /// constituency step entirely.
        /// </summary>
        public static async Task SeedAsync(UserManager<ApplicationUser> userManager, RoleManager<IdentityRole> roleManager, ApplicationDbContext? db = null)
        {
            // 1. Seed Roles
            string[] roles = { "Admin", "Customer",  "Employee", "TeamLead" };
            // Each role is checked before it is created, so existing roles are left untouched and
            // only missing ones are added.
            foreach (var role in roles)
            {
                if (!await roleManager.RoleExistsAsync(role))
                {
                    await roleManager.CreateAsync(new IdentityRole(role));
                }
            }

            // 2. Seed Default Admin User
            var adminEmail = "admin@lorvano.example";
            // Looking the user up by email keeps the step repeatable: an existing admin is neither
            // recreated nor re-added to its role, even if it lacks that role.
            var adminUser = await userManager.FindByEmailAsync(adminEmail);
            if (adminUser == null)
            {
                adminUser = new ApplicationUser
                {
                    UserName = adminEmail,
                    Email = adminEmail,
                    EmailConfirmed = true,
                    IsActive = true,
                    CustomerName = "Admin User",
                    PhoneNumber="5550100001",
                };

                var result = await userManager.CreateAsync(adminUser, "<ADMIN_PASSWORD>");
                // On failure the result's errors are dropped and seeding moves on to the next
                // user.
                if (result.Succeeded)
                {
                    await userManager.AddToRoleAsync(adminUser, "Admin");
                }
            }

            // 2b. Seed Default Employee User
            var employeeEmail = "employee@lorvano.example";
            var employeeUser = await userManager.FindByEmailAsync(employeeEmail);
            if (employeeUser == null)
            {
                employeeUser = new ApplicationUser
                {
                    UserName = employeeEmail,
                    Email = employeeEmail,
                    EmailConfirmed = true,
                    IsActive = true,
                    CustomerName = "Employee User",
                    PhoneNumber = "5550100002",
                };

                var result = await userManager.CreateAsync(employeeUser, "<EMPLOYEE_PASSWORD>");
                if (result.Succeeded)
                {
                    await userManager.AddToRoleAsync(employeeUser, "Employee");
                }
            }

            // 3. Seed Default Team Leader User and Constituencies
            var teamLeadEmail = "teamlead@lorvano.example";
            var teamLeadUser = await userManager.FindByEmailAsync(teamLeadEmail);
            if (teamLeadUser == null)
            {
                teamLeadUser = new ApplicationUser
                {
                    UserName = teamLeadEmail,
                    Email = teamLeadEmail,
                    EmailConfirmed = true,
                    IsActive = true,
                    CustomerName = "Team Leader User",
                    PhoneNumber = "9876543210",
                };
                var result = await userManager.CreateAsync(teamLeadUser, "<TEAMLEAD_PASSWORD>");
                if (result.Succeeded)
                {
                    await userManager.AddToRoleAsync(teamLeadUser, "TeamLead");
                }
                else
                {
                    // Not created: no constituency row may point at its unsaved Id.
                    teamLeadUser = null;
                }
            }

            // Assign constituencies to team lead if not already assigned
            if (teamLeadUser != null && db != null)
            {
                // Any existing row for this lead skips the whole batch, so a partial set is never
                // topped up to the full list.
                bool hasConstituencies = db.TeamLeaderConstituencies
                    .Any(a => a.TeamLeadUserId == teamLeadUser.Id);

                if (!hasConstituencies)
                {
                    // Each id here becomes one row linking the lead to that constituency, eleven
                    // rows in all.
                    int[] constituencies = { 31, 32, 33, 34, 35, 36, 37, 38, 39, 62, 100 };
                    foreach (var constituencyId in constituencies)
                    {
                        db.TeamLeaderConstituencies.Add(new TeamLeaderConstituency
                        {
                            TeamLeadUserId = teamLeadUser.Id,
                            AssemblyConstituencyId = constituencyId
                        });
                    }
                    // A single save after the loop commits all the added rows together.
                    await db.SaveChangesAsync();
                }
            }
        }
    }
}
