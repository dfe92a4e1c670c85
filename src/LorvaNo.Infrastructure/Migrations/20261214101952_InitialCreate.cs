/*
 * Builds the initial SQL Server schema with EF Core: the ASP.NET Core Identity tables, the
 * application tables, their foreign keys and indexes, then seed rows for locations, pricing and
 * products. Up creates each principal table before any table that references it, and it seeds
 * plans before their features. Down drops dependent tables before the tables they reference, so no
 * constraint blocks a drop. Seed values are passed as two-dimensional object arrays, which the
 * CA1814 suppression covers, and each row's values follow its columns array, not the entity's
 * property order.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace LorvaNo.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Role table. The string Id is capped at nvarchar(450), which at two bytes per
            // character stays within SQL Server's 900-byte index key limit. Name and
            // NormalizedName allow up to 256 characters.
            migrationBuilder.CreateTable(
                name: "AspNetRoles",
                columns: table => new
                {
                    Id = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    NormalizedName = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Primary key on the string Id. AspNetRoleClaims and AspNetUserRoles reference
                    // it, so this table is created before them and dropped after them in Down.
                    table.PrimaryKey("PK_AspNetRoles", x => x.Id);
                });

            // User table. The seven columns after Id come from ApplicationUser's added properties,
            // and the rest are the standard IdentityUser columns. The bool properties map to
            // non-null bit columns, so IsActive, RightToApplyCoin and RightToGetFullDisc are saved
            // as false unless set. Id uses nvarchar(450) for the same index key limit as
            // AspNetRoles.
            migrationBuilder.CreateTable(
                name: "AspNetUsers",
                columns: table => new
                {
                    Id = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    CustomerName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CustomerType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
                    PWord = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ReferralCode = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RightToApplyCoin = table.Column<bool>(type: "bit", nullable: false),
                    RightToGetFullDisc = table.Column<bool>(type: "bit", nullable: false),
                    UserName = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    NormalizedUserName = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    Email = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    NormalizedEmail = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    EmailConfirmed = table.Column<bool>(type: "bit", nullable: false),
                    PasswordHash = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SecurityStamp = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PhoneNumber = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PhoneNumberConfirmed = table.Column<bool>(type: "bit", nullable: false),
                    TwoFactorEnabled = table.Column<bool>(type: "bit", nullable: false),
                    LockoutEnd = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    LockoutEnabled = table.Column<bool>(type: "bit", nullable: false),
                    AccessFailedCount = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // The string Id is the principal key for the user claim, login, role and token
                    // tables created further down.
                    table.PrimaryKey("PK_AspNetUsers", x => x.Id);
                });

            // Constituency table. DistrictId is a plain int with no foreign key to Districts, so
            // the database does not check that a saved DistrictId exists. Id is an identity column
            // that starts at 1 and steps by 1.
            migrationBuilder.CreateTable(
                name: "AssemblyConstituencies",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DistrictId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    IsOccupaid = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Primary key. Career.AssemblyConstituencyId references it with cascade
                    // delete, so removing a constituency row removes the Career rows that point at
                    // it.
                    table.PrimaryKey("PK_AssemblyConstituencies", x => x.Id);
                });

            // Table for the CoreCount entity, named in the singular. It holds only an identity Id
            // and an int Count, and no seed row is inserted, so it starts empty.
            migrationBuilder.CreateTable(
                name: "CoreCount",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Count = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Primary key only; no other table references CoreCount.
                    table.PrimaryKey("PK_CoreCount", x => x.Id);
                });

            // Every column except Id is nullable nvarchar(max), so a row can be stored with any
            // subset of its fields. SQL Server cannot use nvarchar(max) as an index key, and none
            // of these columns is indexed.
            migrationBuilder.CreateTable(
                name: "DeviceDetails",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DeviceId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DeviceIdName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ActivationKey = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Email = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProductCode = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Primary key. ActivationKey and ProductCode are not constrained against
                    // Orders, Products or any other table.
                    table.PrimaryKey("PK_DeviceDetails", x => x.Id);
                });

            // District table. StateId is a plain int with no foreign key, so the link between
            // states and districts exists only in the data.
            migrationBuilder.CreateTable(
                name: "Districts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    StateId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false)
                },
                constraints: table =>
                {
                    // Primary key. Career.DistrictId references it with cascade delete.
                    table.PrimaryKey("PK_Districts", x => x.Id);
                });

            // Ledger table. Amount is decimal(18,2), so it holds at most 16 digits before the
            // point and 2 after. ApplicationUserId and DiscCode are free nvarchar(max) strings
            // with no foreign key to AspNetUsers or any other table.
            migrationBuilder.CreateTable(
                name: "LedgerLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    TranCode = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    TranType = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    TranDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Amount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    Narration = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ApplicationUserId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DiscCode = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsSettiled = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Primary key; nothing else references LedgerLogs.
                    table.PrimaryKey("PK_LedgerLogs", x => x.Id);
                });

            // Plan table with separate MonthlyPrice and AnnualPrice decimals and an IsMostPopular
            // flag. The features live in PricingFeatures, keyed by PricingPlanId.
            migrationBuilder.CreateTable(
                name: "PricingPlans",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    MonthlyPrice = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    AnnualPrice = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    IsMostPopular = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Primary key. PricingFeatures.PricingPlanId references it with cascade
                    // delete, so deleting a plan deletes its feature rows.
                    table.PrimaryKey("PK_PricingPlans", x => x.Id);
                });

            // Product table. The four money columns are non-null decimal(18,2), and ImageUrl and
            // FileUrl are optional. IsActive has no database default, so the stored value comes
            // from the entity, whose initialiser sets it to true.
            migrationBuilder.CreateTable(
                name: "Products",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Code = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Price = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    DiscountAmount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    Commission = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    CoinDiscount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    ImageUrl = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FileUrl = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsMobileApp = table.Column<bool>(type: "bit", nullable: false),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
                    Downloads = table.Column<int>(type: "int", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Primary key. Orders.ProductId and OrderItems.ProductId both reference it,
                    // with the different delete rules set below.
                    table.PrimaryKey("PK_Products", x => x.Id);
                });

            // State table with a name and an optional video code string. Districts.StateId points
            // here by value only.
            migrationBuilder.CreateTable(
                name: "States",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    YoutubeVideoCode = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Primary key. No foreign key references States, so deleting a state leaves
                    // its districts in place.
                    table.PrimaryKey("PK_States", x => x.Id);
                });

            // Link table that pairs a user id string with a constituency Id. Neither column has a
            // foreign key or a unique index, so the same pair can be stored more than once.
            migrationBuilder.CreateTable(
                name: "TeamLeaderConstituencies",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    TeamLeadUserId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    AssemblyConstituencyId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Surrogate identity key, separate from the TeamLeadUserId and
                    // AssemblyConstituencyId pair.
                    table.PrimaryKey("PK_TeamLeaderConstituencies", x => x.Id);
                });

            // Table for the Unipos entity: optional activation key and terminal strings, a
            // non-null Updated datetime2 and two bit flags.
            migrationBuilder.CreateTable(
                name: "Unipos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ActivationKey = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Terminal = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Updated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    IsNew = table.Column<bool>(type: "bit", nullable: false),
                    IsZatcaEnabled = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Primary key only; no foreign keys in either direction.
                    table.PrimaryKey("PK_Unipos", x => x.Id);
                });

            // Voucher header table, whose name starts in lower case. VoucherNo is an ordinary int
            // with no unique index, so the database accepts two rows with the same number for one
            // EmployeeId.
            migrationBuilder.CreateTable(
                name: "voucherHdrs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    VoucherNo = table.Column<int>(type: "int", nullable: false),
                    VoucherDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EmployeeId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    CustomerId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ReceivedAmount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    DiscAmount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    TotalAmount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    Remarks = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Primary key on the identity Id, separate from VoucherNo.
                    table.PrimaryKey("PK_voucherHdrs", x => x.Id);
                });

            // Claims attached to roles. It is created after AspNetRoles because RoleId references
            // that table.
            migrationBuilder.CreateTable(
                name: "AspNetRoleClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    RoleId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    ClaimType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ClaimValue = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Identity int key, so one role can carry several claim rows, including
                    // several of the same type.
                    table.PrimaryKey("PK_AspNetRoleClaims", x => x.Id);
                    // Cascade delete removes a role's claims together with the role.
                    table.ForeignKey(
                        name: "FK_AspNetRoleClaims_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Claims attached to users. UserId is nvarchar(450) to match the AspNetUsers key it
            // references.
            migrationBuilder.CreateTable(
                name: "AspNetUserClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    ClaimType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ClaimValue = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Identity int key, so one user can have many claim rows.
                    table.PrimaryKey("PK_AspNetUserClaims", x => x.Id);
                    // Deleting a user deletes that user's claims.
                    table.ForeignKey(
                        name: "FK_AspNetUserClaims_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // External login records. The key is the provider name plus the provider's own key, so
            // one external account maps to at most one user.
            migrationBuilder.CreateTable(
                name: "AspNetUserLogins",
                columns: table => new
                {
                    LoginProvider = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    ProviderKey = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    ProviderDisplayName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false)
                },
                constraints: table =>
                {
                    // Composite key: the same LoginProvider and ProviderKey pair cannot be stored
                    // twice. UserId is indexed separately below.
                    table.PrimaryKey("PK_AspNetUserLogins", x => new { x.LoginProvider, x.ProviderKey });
                    // Deleting a user deletes that user's external logins.
                    table.ForeignKey(
                        name: "FK_AspNetUserLogins_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Join table between users and roles, with no columns of its own.
            migrationBuilder.CreateTable(
                name: "AspNetUserRoles",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    RoleId = table.Column<string>(type: "nvarchar(450)", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key over UserId then RoleId blocks assigning the same role to
                    // the same user twice. Lookups by role use the separate RoleId index.
                    table.PrimaryKey("PK_AspNetUserRoles", x => new { x.UserId, x.RoleId });
                    // Deleting a role removes every user's membership in it.
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a user removes that user's role memberships. The two cascades start
                    // from different principal tables, so each reaches this table by one path.
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Per-user tokens keyed by user, provider and token name, with the value in
            // nvarchar(max).
            migrationBuilder.CreateTable(
                name: "AspNetUserTokens",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    LoginProvider = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Value = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Three-part key: one Value per user, provider and name, so storing again
                    // under the same three parts must update the row rather than insert a new one.
                    table.PrimaryKey("PK_AspNetUserTokens", x => new { x.UserId, x.LoginProvider, x.Name });
                    // Deleting a user deletes that user's tokens.
                    table.ForeignKey(
                        name: "FK_AspNetUserTokens_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Career table; its columns follow the Career entity. StateId, DistrictId and
            // AssemblyConstituencyId are int? on the entity but non-null here because of their
            // [Required] attributes, so saving a Career with any of them null fails at the
            // database. The three Selected ids stay nullable and have no foreign keys.
            migrationBuilder.CreateTable(
                name: "Career",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Email = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    PhoneNo = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    DateOfBirth = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Gender = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    AppliedFor = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    EducationalQualification = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ProfossionalQualification = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Experience = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Address = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Message = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    StateId = table.Column<int>(type: "int", nullable: false),
                    DistrictId = table.Column<int>(type: "int", nullable: false),
                    AssemblyConstituencyId = table.Column<int>(type: "int", nullable: false),
                    SelectedStateId = table.Column<int>(type: "int", nullable: true),
                    SelectedDistrictId = table.Column<int>(type: "int", nullable: true),
                    SelectedAssemblyConstituencyId = table.Column<int>(type: "int", nullable: true),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
                    JoiningDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    DiscountCode = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CoinBalance = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    ApplicationUserId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EmployeeUserName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EmployeePassword = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    BankName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    BranchName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IfscCode = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    BankAccountNumber = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RazorpayContactId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RazorpayFundAccountId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsPayoutProcessing = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Identity primary key. Only DistrictId and AssemblyConstituencyId get foreign
                    // keys below; StateId gets none.
                    table.PrimaryKey("PK_Career", x => x.Id);
                    // Cascade: deleting an AssemblyConstituencies row deletes the Career rows that
                    // reference it.
                    table.ForeignKey(
                        name: "FK_Career_AssemblyConstituencies_AssemblyConstituencyId",
                        column: x => x.AssemblyConstituencyId,
                        principalTable: "AssemblyConstituencies",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: deleting a Districts row deletes its Career rows. Districts and
                    // AssemblyConstituencies have no foreign key between them, so the two cascades
                    // into Career do not form multiple paths from one table.
                    table.ForeignKey(
                        name: "FK_Career_Districts_DistrictId",
                        column: x => x.DistrictId,
                        principalTable: "Districts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Feature lines per plan. It is created after PricingPlans because of its foreign key.
            migrationBuilder.CreateTable(
                name: "PricingFeatures",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    PricingPlanId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    IsIncluded = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Identity key, so a plan can list any number of features, including repeated
                    // names.
                    table.PrimaryKey("PK_PricingFeatures", x => x.Id);
                    // Cascade delete: removing a plan removes its features.
                    table.ForeignKey(
                        name: "FK_PricingFeatures_PricingPlans_PricingPlanId",
                        column: x => x.PricingPlanId,
                        principalTable: "PricingPlans",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Order table. Status is an int column holding the OrderStatus value, so with the enum
            // as declared Pending is 0, Paid 1, Completed 2 and Failed 3; reordering the enum
            // would change what existing rows mean. UserId and EndUserEmail are plain strings with
            // no link to AspNetUsers. Every money column is non-null decimal(18,2).
            migrationBuilder.CreateTable(
                name: "Orders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrderNumber = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UserId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EndUserEmail = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProductId = table.Column<int>(type: "int", nullable: false),
                    ProductCode = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Price = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    TotalAmount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    PayableAmount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    DiscountCode = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DiscountAmount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    CoinDiscount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    CoinSpent = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    CommissionAmount = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    ActivationKey = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LicenseType = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
                    RazorpayOrderId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RazorpayPaymentId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RazorpaySignature = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Identity key. OrderItems.OrderId references it.
                    table.PrimaryKey("PK_Orders", x => x.Id);
                    // Cascade: deleting a product deletes every order whose ProductId points to
                    // it.
                    table.ForeignKey(
                        name: "FK_Orders_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Line items that join an order to a product. This table is created last because it
            // references both Orders and Products.
            migrationBuilder.CreateTable(
                name: "OrderItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrderId = table.Column<int>(type: "int", nullable: false),
                    ProductId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Identity key, so the same product can appear in several items of one order.
                    table.PrimaryKey("PK_OrderItems", x => x.Id);
                    // Cascade: deleting an order deletes its items.
                    table.ForeignKey(
                        name: "FK_OrderItems_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Restrict keeps Products from opening a second cascade route into OrderItems
                    // beside the route through Orders, because SQL Server rejects multiple cascade
                    // paths to one table.
                    table.ForeignKey(
                        name: "FK_OrderItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Seeds 140 constituencies with explicit Ids 1 to 140, all with IsOccupaid false, in
            // column order Id, DistrictId, IsOccupaid, Name. Each row's DistrictId is one of the
            // 14 seeded districts: e.g. Ids 1 to 14 belong to district 1, Ids 93 to 108 (sixteen
            // rows) to district 10, and Ids 136 to 140 to district 14. Inserting explicit values
            // into an identity column moves SQL Server's identity past the highest one, so the
            // next constituency saved gets Id 141.
            migrationBuilder.InsertData(
                table: "AssemblyConstituencies",
                columns: new[] { "Id", "DistrictId", "IsOccupaid", "Name" },
                values: new object[,]
                {
                    { 1, 1, false, "Varkala" },
                    { 2, 1, false, "Attingal" },
                    { 3, 1, false, "Chirayinkeezhu" },
                    { 4, 1, false, "Nedumangad" },
                    { 5, 1, false, "Vamanapuram" },
                    { 6, 1, false, "Kazhakkoottam" },
                    { 7, 1, false, "Vattiyoorkavu" },
                    { 8, 1, false, "Thiruvananthapuram" },
                    { 9, 1, false, "Nemom" },
                    { 10, 1, false, "Aruvikkara" },
                    { 11, 1, false, "Parassala" },
                    { 12, 1, false, "Kattakkada" },
                    { 13, 1, false, "Kovalam" },
                    { 14, 1, false, "Neyyattinkara" },
                    { 15, 2, false, "Karunagappally" },
                    { 16, 2, false, "Chavara" },
                    { 17, 2, false, "Kunnathur" },
                    { 18, 2, false, "Kottarakkara" },
                    { 19, 2, false, "Pathanapuram" },
                    { 20, 2, false, "Punalur" },
                    { 21, 2, false, "Chadayamangalam" },
                    { 22, 2, false, "Kundara" },
                    { 23, 2, false, "Kollam" },
                    { 24, 2, false, "Eravipuram" },
                    { 25, 2, false, "Chathannoor" },
                    { 26, 3, false, "Thiruvalla" },
                    { 27, 3, false, "Ranni" },
                    { 28, 3, false, "Aranmula" },
                    { 29, 3, false, "Konni" },
                    { 30, 3, false, "Adoor" },
                    { 31, 4, false, "Aroor" },
                    { 32, 4, false, "Cherthala" },
                    { 33, 4, false, "Alappuzha" },
                    { 34, 4, false, "Ambalappuzha" },
                    { 35, 4, false, "Kuttanad" },
                    { 36, 4, false, "Haripad" },
                    { 37, 4, false, "Kayamkulam" },
                    { 38, 4, false, "Mavelikara" },
                    { 39, 4, false, "Chengannur" },
                    { 40, 5, false, "Changanassery" },
                    { 41, 5, false, "Kanjirappally" },
                    { 42, 5, false, "Poonjar" },
                    { 43, 5, false, "Pala" },
                    { 44, 5, false, "Kaduthuruthy" },
                    { 45, 5, false, "Vaikom" },
                    { 46, 5, false, "Ettumanoor" },
                    { 47, 5, false, "Kottayam" },
                    { 48, 5, false, "Puthuppally" },
                    { 49, 6, false, "Devikulam" },
                    { 50, 6, false, "Udumbanchola" },
                    { 51, 6, false, "Thodupuzha" },
                    { 52, 6, false, "Idukki" },
                    { 53, 6, false, "Peerumade" },
                    { 54, 7, false, "Perumbavoor" },
                    { 55, 7, false, "Angamaly" },
                    { 56, 7, false, "Aluva" },
                    { 57, 7, false, "Kalamassery" },
                    { 58, 7, false, "Paravur" },
                    { 59, 7, false, "Vypin" },
                    { 60, 7, false, "Kochi" },
                    { 61, 7, false, "Thrippunithura" },
                    { 62, 7, false, "Ernakulam" },
                    { 63, 7, false, "Thrikkakara" },
                    { 64, 7, false, "Kunnathunad" },
                    { 65, 7, false, "Piravom" },
                    { 66, 7, false, "Muvattupuzha" },
                    { 67, 7, false, "Kothamangalam" },
                    { 68, 8, false, "Chelakkara" },
                    { 69, 8, false, "Kunnamkulam" },
                    { 70, 8, false, "Guruvayoor" },
                    { 71, 8, false, "Manalur" },
                    { 72, 8, false, "Wadakkanchery" },
                    { 73, 8, false, "Ollur" },
                    { 74, 8, false, "Thrissur" },
                    { 75, 8, false, "Nattika" },
                    { 76, 8, false, "Kaipamangalam" },
                    { 77, 8, false, "Irinjalakuda" },
                    { 78, 8, false, "Pudukkad" },
                    { 79, 8, false, "Chalakudy" },
                    { 80, 8, false, "Kodungallur" },
                    { 81, 9, false, "Thrithala" },
                    { 82, 9, false, "Pattambi" },
                    { 83, 9, false, "Shornur" },
                    { 84, 9, false, "Ottapalam" },
                    { 85, 9, false, "Kongad" },
                    { 86, 9, false, "Mannarkkad" },
                    { 87, 9, false, "Malampuzha" },
                    { 88, 9, false, "Palakkad" },
                    { 89, 9, false, "Tarur" },
                    { 90, 9, false, "Chittur" },
                    { 91, 9, false, "Nenmara" },
                    { 92, 9, false, "Alathur" },
                    { 93, 10, false, "Kondotty" },
                    { 94, 10, false, "Eranad" },
                    { 95, 10, false, "Nilambur" },
                    { 96, 10, false, "Wandoor" },
                    { 97, 10, false, "Manjeri" },
                    { 98, 10, false, "Perinthalmanna" },
                    { 99, 10, false, "Mankada" },
                    { 100, 10, false, "Malappuram" },
                    { 101, 10, false, "Vengara" },
                    { 102, 10, false, "Vallikkunnu" },
                    { 103, 10, false, "Tirurangadi" },
                    { 104, 10, false, "Tanur" },
                    { 105, 10, false, "Tirur" },
                    { 106, 10, false, "Kottakkal" },
                    { 107, 10, false, "Thavanur" },
                    { 108, 10, false, "Ponnani" },
                    { 109, 11, false, "Vadakara" },
                    { 110, 11, false, "Kuttiadi" },
                    { 111, 11, false, "Nadapuram" },
                    { 112, 11, false, "Koyilandy" },
                    { 113, 11, false, "Perambra" },
                    { 114, 11, false, "Balusseri" },
                    { 115, 11, false, "Elathur" },
                    { 116, 11, false, "Kozhikode North" },
                    { 117, 11, false, "Kozhikode South" },
                    { 118, 11, false, "Beypore" },
                    { 119, 11, false, "Kunnamangalam" },
                    { 120, 11, false, "Koduvally" },
                    { 121, 11, false, "Thiruvambady" },
                    { 122, 12, false, "Mananthavady" },
                    { 123, 12, false, "Sulthan Bathery" },
                    { 124, 12, false, "Kalpetta" },
                    { 125, 13, false, "Payyanur" },
                    { 126, 13, false, "Kalliasseri" },
                    { 127, 13, false, "Taliparamba" },
                    { 128, 13, false, "Irikkur" },
                    { 129, 13, false, "Azhikode" },
                    { 130, 13, false, "Kannur" },
                    { 131, 13, false, "Dharmadam" },
                    { 132, 13, false, "Thalassery" },
                    { 133, 13, false, "Kuthuparamba" },
                    { 134, 13, false, "Mattannur" },
                    { 135, 13, false, "Peravoor" },
                    { 136, 14, false, "Manjeshwar" },
                    { 137, 14, false, "Kasaragod" },
                    { 138, 14, false, "Udma" },
                    { 139, 14, false, "Kanhangad" },
                    { 140, 14, false, "Trikaripur" }
                });

            // Seeds districts 1 to 14, each with StateId 32, which is the Kerala row in the States
            // seed, in column order Id, Name, StateId. Seeding these after the constituencies
            // works because no foreign key links the two tables. The next district saved gets Id
            // 15.
            migrationBuilder.InsertData(
                table: "Districts",
                columns: new[] { "Id", "Name", "StateId" },
                values: new object[,]
                {
                    { 1, "Thiruvananthapuram", 32 },
                    { 2, "Kollam", 32 },
                    { 3, "Pathanamthitta", 32 },
                    { 4, "Alappuzha", 32 },
                    { 5, "Kottayam", 32 },
                    { 6, "Idukki", 32 },
                    { 7, "Ernakulam", 32 },
                    { 8, "Thrissur", 32 },
                    { 9, "Palakkad", 32 },
                    { 10, "Malappuram", 32 },
                    { 11, "Kozhikode", 32 },
                    { 12, "Wayanad", 32 },
                    { 13, "Kannur", 32 },
                    { 14, "Kasaragod", 32 }
                });

            // Seeds three plans in column order Id, AnnualPrice, Description, IsMostPopular,
            // MonthlyPrice, Name. So {1, 799m, …, false, 999m, "Starter"} means AnnualPrice 799
            // and MonthlyPrice 999. In all three rows AnnualPrice is the smaller figure, and only
            // plan 2 is flagged most popular. This must run before the PricingFeatures seed, whose
            // rows reference these Ids.
            migrationBuilder.InsertData(
                table: "PricingPlans",
                columns: new[] { "Id", "AnnualPrice", "Description", "IsMostPopular", "MonthlyPrice", "Name" },
                values: new object[,]
                {
                    { 1, 799m, "Perfect for small businesses getting started with ERP", false, 999m, "Starter" },
                    { 2, 1999m, "For growing businesses that need advanced capabilities", true, 2499m, "Professional" },
                    { 3, 3999m, "For large organizations with custom requirements", false, 4999m, "Enterprise" }
                });

            // Seeds four active products with Ids 1 to 4 and CoinDiscount 0. After Id the columns
            // run alphabetically, so in row 1 the 100m before the date is Commission, the 100m
            // after the description is DiscountAmount, and the final 499.00m is Price. Only
            // product 2 has IsMobileApp true, every row starts at 0 downloads, and the next
            // product saved gets Id 5.
            migrationBuilder.InsertData(
                table: "Products",
                columns: new[] { "Id", "Code", "CoinDiscount", "Commission", "CreatedAt", "Description", "DiscountAmount", "Downloads", "FileUrl", "ImageUrl", "IsActive", "IsMobileApp", "Name", "Price" },
                values: new object[,]
                {
                    { 1, "10", 0m, 100m, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "A complete Blazor admin dashboard", 100m, 0, "#", "https://picsum.photos/400/300", true, false, "Admin Dashboard Template", 499.00m },
                    { 2, "11", 0m, 50m, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "Mobile app for tracking workouts", 150m, 0, "#", "https://picsum.photos/400/301", true, true, "Fitness Tracking App", 299.00m },
                    { 3, "12", 0m, 50m, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "Desktop app to generate and print receipts", 50m, 0, "#", "https://picsum.photos/400/302", true, false, "Receipt Generator", 199.00m },
                    { 4, "13", 0m, 1000m, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "All-in-one ERP solution for modern businesses", 2000m, 0, "#", "https://picsum.photos/400/303", true, false, "LantezaERP Suite", 9999.00m }
                });

            // Seeds 36 states and territories with Ids 1 to 38, skipping 25 and 28, all with no
            // video code. The next state saved gets Id 39, so the gaps at 25 and 28 stay unfilled
            // unless a row is inserted with an explicit Id.
            migrationBuilder.InsertData(
                table: "States",
                columns: new[] { "Id", "Name", "YoutubeVideoCode" },
                values: new object[,]
                {
                    { 1, "Jammu and Kashmir", null },
                    { 2, "Himachal Pradesh", null },
                    { 3, "Punjab", null },
                    { 4, "Chandigarh", null },
                    { 5, "Uttarakhand", null },
                    { 6, "Haryana", null },
                    { 7, "Delhi", null },
                    { 8, "Rajasthan", null },
                    { 9, "Uttar Pradesh", null },
                    { 10, "Bihar", null },
                    { 11, "Sikkim", null },
                    { 12, "Arunachal Pradesh", null },
                    { 13, "Nagaland", null },
                    { 14, "Manipur", null },
                    { 15, "Mizoram", null },
                    { 16, "Tripura", null },
                    { 17, "Meghalaya", null },
                    { 18, "Assam", null },
                    { 19, "West Bengal", null },
                    { 20, "Jharkhand", null },
                    { 21, "Odisha", null },
                    { 22, "Chhattisgarh", null },
                    { 23, "Madhya Pradesh", null },
                    { 24, "Gujarat", null },
                    { 26, "Dadra and Nagar Haveli and Daman and Diu", null },
                    { 27, "Maharashtra", null },
                    { 29, "Karnataka", null },
                    { 30, "Goa", null },
                    { 31, "Lakshadweep", null },
                    { 32, "Kerala", null },
                    { 33, "Tamil Nadu", null },
                    { 34, "Puducherry", null },
                    { 35, "Andaman and Nicobar Islands", null },
                    { 36, "Telangana", null },
                    { 37, "Andhra Pradesh", null },
                    { 38, "Ladakh", null }
                });

            // Seeds 20 features, all included: plan 1 gets Ids 1 to 6, plan 2 Ids 7 to 13, and
            // plan 3 Ids 14 to 20. Each PricingPlanId must match a plan seeded above, or the
            // foreign key rejects the insert.
            migrationBuilder.InsertData(
                table: "PricingFeatures",
                columns: new[] { "Id", "IsIncluded", "Name", "PricingPlanId" },
                values: new object[,]
                {
                    { 1, true, "1 User License", 1 },
                    { 2, true, "Basic Inventory Management", 1 },
                    { 3, true, "GST-Compliant Invoicing", 1 },
                    { 4, true, "Basic Financial Reports", 1 },
                    { 5, true, "Email Support", 1 },
                    { 6, true, "5GB Cloud Storage", 1 },
                    { 7, true, "5 User Licenses", 2 },
                    { 8, true, "Advanced Inventory with Barcodes", 2 },
                    { 9, true, "Automated Accounting", 2 },
                    { 10, true, "Full CRM Suite", 2 },
                    { 11, true, "Multi-Branch Support", 2 },
                    { 12, true, "Priority Support", 2 },
                    { 13, true, "50GB Cloud Storage", 2 },
                    { 14, true, "Unlimited Users", 3 },
                    { 15, true, "All Professional Features", 3 },
                    { 16, true, "REST API Access", 3 },
                    { 17, true, "Custom Integrations", 3 },
                    { 18, true, "Dedicated Account Manager", 3 },
                    { 19, true, "White-Label Options", 3 },
                    { 20, true, "Unlimited Cloud Storage", 3 }
                });

            // Index on RoleId, so loading or cascading a role's claims does not scan the whole
            // table.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetRoleClaims_RoleId",
                table: "AspNetRoleClaims",
                column: "RoleId");

            // Unique index on NormalizedName, filtered to non-null values. Two roles cannot share
            // a normalized name, yet several rows may still hold NULL, which an unfiltered unique
            // index in SQL Server would refuse after the first.
            migrationBuilder.CreateIndex(
                name: "RoleNameIndex",
                table: "AspNetRoles",
                column: "NormalizedName",
                unique: true,
                filter: "[NormalizedName] IS NOT NULL");

            // Supports lookups and cascade deletes of claims by user.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserClaims_UserId",
                table: "AspNetUserClaims",
                column: "UserId");

            // UserId is not part of the composite key, so this index serves finding a user's
            // logins and the cascade from AspNetUsers.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserLogins_UserId",
                table: "AspNetUserLogins",
                column: "UserId");

            // RoleId is the second column of the UserId, RoleId key, so this separate index serves
            // lookups by role and the cascade from AspNetRoles.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserRoles_RoleId",
                table: "AspNetUserRoles",
                column: "RoleId");

            // Non-unique index on NormalizedEmail. Lookups by email are indexed, but the database
            // itself allows two users with the same normalized email.
            migrationBuilder.CreateIndex(
                name: "EmailIndex",
                table: "AspNetUsers",
                column: "NormalizedEmail");

            // Unique among non-null normalized user names, like RoleNameIndex, so the database
            // rejects a second user with the same normalized name.
            migrationBuilder.CreateIndex(
                name: "UserNameIndex",
                table: "AspNetUsers",
                column: "NormalizedUserName",
                unique: true,
                filter: "[NormalizedUserName] IS NOT NULL");

            // Indexes the foreign key, so cascade deletes from AssemblyConstituencies and lookups
            // by constituency find Career rows without a scan.
            migrationBuilder.CreateIndex(
                name: "IX_Career_AssemblyConstituencyId",
                table: "Career",
                column: "AssemblyConstituencyId");

            // Same for DistrictId; StateId has no index.
            migrationBuilder.CreateIndex(
                name: "IX_Career_DistrictId",
                table: "Career",
                column: "DistrictId");

            // Serves loading an order's items and the cascade from Orders.
            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_OrderId",
                table: "OrderItems",
                column: "OrderId");

            // Serves the Restrict check when a product is deleted, and queries of items by
            // product.
            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_ProductId",
                table: "OrderItems",
                column: "ProductId");

            // Serves the cascade from Products to Orders and finding the orders for a product.
            migrationBuilder.CreateIndex(
                name: "IX_Orders_ProductId",
                table: "Orders",
                column: "ProductId");

            // Serves loading a plan's features and the cascade from PricingPlans.
            migrationBuilder.CreateIndex(
                name: "IX_PricingFeatures_PricingPlanId",
                table: "PricingFeatures",
                column: "PricingPlanId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up. Tables that hold foreign keys are dropped before the tables they
            // reference, and dropping a table also drops its indexes and seeded rows.
            migrationBuilder.DropTable(
                name: "AspNetRoleClaims");

            // The user-side Identity tables go before AspNetUsers, which they reference.
            migrationBuilder.DropTable(
                name: "AspNetUserClaims");

            migrationBuilder.DropTable(
                name: "AspNetUserLogins");

            migrationBuilder.DropTable(
                name: "AspNetUserRoles");

            migrationBuilder.DropTable(
                name: "AspNetUserTokens");

            // Career goes before AssemblyConstituencies and Districts, which it references.
            migrationBuilder.DropTable(
                name: "Career");

            // Tables with no foreign keys in either direction could go at any point in this
            // sequence.
            migrationBuilder.DropTable(
                name: "CoreCount");

            migrationBuilder.DropTable(
                name: "DeviceDetails");

            migrationBuilder.DropTable(
                name: "LedgerLogs");

            // OrderItems must go before both Orders and Products.
            migrationBuilder.DropTable(
                name: "OrderItems");

            // PricingFeatures must go before PricingPlans.
            migrationBuilder.DropTable(
                name: "PricingFeatures");

            migrationBuilder.DropTable(
                name: "States");

            migrationBuilder.DropTable(
                name: "TeamLeaderConstituencies");

            migrationBuilder.DropTable(
                name: "Unipos");

            migrationBuilder.DropTable(
                name: "voucherHdrs");

            // The principal tables follow once nothing references them any more.
            migrationBuilder.DropTable(
                name: "AspNetRoles");

            migrationBuilder.DropTable(
                name: "AspNetUsers");

            migrationBuilder.DropTable(
                name: "AssemblyConstituencies");

            migrationBuilder.DropTable(
                name: "Districts");

            // Orders goes after OrderItems and before Products.
            migrationBuilder.DropTable(
                name: "Orders");

            migrationBuilder.DropTable(
                name: "PricingPlans");

            // Products goes last because Orders and OrderItems both referenced it.
            migrationBuilder.DropTable(
                name: "Products");
        }
    }
}
