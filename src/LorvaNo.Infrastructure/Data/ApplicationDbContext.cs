/*
 * Defines the Entity Framework Core session for the application. It extends the Identity database
 * context, so the user and role tables live in the same database as the product, order, pricing,
 * location and ledger tables exposed here. Options arrive through the constructor from the host's
 * registration, and OnConfiguring then silences one migration warning. OnModelCreating runs when
 * EF builds the model: it layers Identity's mapping, two delete rules for orders, and a block of
 * fixed seed rows. Seed rows are written into migrations rather than inserted at runtime, so an
 * edit to them reaches the database only after a new migration is generated and applied.
 */
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using LorvaNo.Domain.Entities;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace LorvaNo.Infrastructure.Data
{
    /// <summary>
    /// Takes its options (provider, connection string) from the host's dependency injection
    /// registration and passes them to IdentityDbContext&lt;ApplicationUser&gt;. That base class
    /// adds the Identity user, role, claim, login and token sets, with ApplicationUser as the user
    /// entity. A context tracks entities and holds one unit of work, so an instance belongs to one
    /// scope and must not be shared across threads.
    /// </summary>
    public class ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : IdentityDbContext<ApplicationUser>(options)
    {
        /// <summary>
        /// EF Core calls this when the context is initialized, after the constructor options are
        /// captured, so settings made here are added on top of the registered provider rather than
        /// replacing it.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Lets the base classes apply their own configuration before the warning rule below is
            // added.
            base.OnConfiguring(optionsBuilder);
            // EF reports PendingModelChangesWarning when the current model differs from the latest
            // migration snapshot, and when that warning is treated as an error, Migrate stops with
            // an exception. Ignoring it lets migrations apply even when entity or seed changes
            // below have no migration yet. After editing this class, a maintainer must add the
            // migration themselves, because nothing will flag the gap.
            optionsBuilder.ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));
        }
        /// <summary>
        /// Seeded with four rows, ids 1 to 4, in OnModelCreating, where every product's
        /// DiscountAmount is below its Price (for example 100 against 499.00 for product 1). Order
        /// items point here by ProductId, and the Restrict rule set in OnModelCreating makes
        /// deleting a product fail while any order item still references it.
        /// </summary>
        public DbSet<Product> Products { get; set; }
        /// <summary>
        /// Each Order owns its Items through OrderId with cascade delete. Removing an order removes
        /// its order items too, both for tracked items during SaveChanges and in the database
        /// through the foreign key.
        /// </summary>
        public DbSet<Order> Orders { get; set; }
        /// <summary>
        /// An OrderItem links one Order to one Product. Product has no collection back to its
        /// items, so finding the orders for a product means querying this set by ProductId rather
        /// than navigating from Product.
        /// </summary>
        public DbSet<OrderItem> OrderItems { get; set; }

        /// <summary>
        /// No ToTable call exists in this class, so EF names each table after its DbSet property:
        /// this table is Career, not Careers, unless the entity type sets its own name. Renaming
        /// the property later changes the table name in the next migration.
        /// </summary>
        public DbSet<Career> Career { get; set; }

        /// <summary>
        /// Follows the same naming rule, so the table takes this exact singular name.
        /// </summary>
        public DbSet<CoreCount> CoreCount { get; set; }

        /// <summary>
        /// No seed rows or relationship rules are set for this set here, so its mapping comes only
        /// from the Unipos entity type and EF conventions.
        /// </summary>
        public DbSet<Unipos> Unipos { get; set; }

          /// <summary>
          /// Seeded with three plans, ids 1 to 3, using decimal literals so prices are stored as
          /// exact decimals. Each plan's MonthlyPrice is higher than its AnnualPrice (999 against
          /// 799 for plan 1), and only plan 2 has IsMostPopular set.
          /// </summary>
          public DbSet<PricingPlan> PricingPlans { get; set; }
        /// <summary>
        /// Each feature names its plan through PricingPlanId, which must match a seeded plan id.
        /// The seed gives plan 1 six features (ids 1 to 6), plan 2 seven (7 to 13) and plan 3 seven
        /// (14 to 20), all with IsIncluded true. A feature id is unique across all plans, not per
        /// plan, so a new seeded feature starts at 21.
        /// </summary>
        public DbSet<PricingFeature> PricingFeatures { get; set; }

        /// <summary>
        /// Seeded with 36 rows whose ids are not contiguous: 25 and 28 are absent. Code must
        /// therefore look states up by Id and never treat an id as a list position. Kerala is 32,
        /// the only state with seeded districts.
        /// </summary>
        public DbSet<State> States { get; set; }
        /// <summary>
        /// Only the 14 districts with StateId 32 are seeded, ids 1 to 14. A district query for any
        /// other seeded state returns no rows until data is added at runtime.
        /// </summary>
        public DbSet<District> Districts { get; set; }
        /// <summary>
        /// Seeded with 140 rows, ids 1 to 140 in district order, each with a DistrictId from 1 to
        /// 14. The per-district counts in the seed comments add up to that total (14 + 11 + 5 + 9 +
        /// 9 + 5 + 14 + 13 + 12 + 16 + 13 + 3 + 11 + 5 = 140), so a new constituency seed row
        /// starts at id 141.
        /// </summary>
        public DbSet<AssemblyConstituency> AssemblyConstituencies { get; set; }
        /// <summary>
        /// Not seeded or configured here, so its rows come only from application code at runtime,
        /// and its relationships follow EF conventions on the entity type.
        /// </summary>
        public DbSet<TeamLeaderConstituency> TeamLeaderConstituencies { get; set; }
       
        /// <summary>
        /// Mapped by convention only; OnModelCreating sets no keys, indexes or delete rules for it.
        /// </summary>
        public DbSet<LedgerLog> LedgerLogs { get; set; }

       
        /// <summary>
        /// The property and, by convention, its table are both named DeviceDetails; the entity type
        /// has no seed rows.
        /// </summary>
        public DbSet<DeviceDetails> DeviceDetails { get; set; }
        /// <summary>
        /// The property name starts with a lowercase letter, and the table name follows it, so
        /// unless VoucherHdr sets its own name the table is voucherHdrs. On databases that compare
        /// identifiers by case, hand-written SQL must match that casing.
        /// </summary>
        public DbSet<VoucherHdr> voucherHdrs { get; set; }


        /// <summary>
        /// EF builds the model once per context type and caches it, so edits here apply only after
        /// a restart and reach the database only through a new migration. The steps run in order:
        /// Identity mapping first, then the order relationship rules, then the seed rows.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder builder)
        {
            // IdentityDbContext maps its user, role, claim, login and token tables here; without
            // this call those entities have no keys and model building fails. Rules added after it
            // can refine the Identity mapping, because later configuration of the same entity
            // overrides earlier configuration.
            base.OnModelCreating(builder);

            // More detailed Order configuration
            builder.Entity<Order>()
                .HasMany(o => o.Items)
                .WithOne(i => i.Order)
                .HasForeignKey(i => i.OrderId)
                .OnDelete(DeleteBehavior.Cascade); // Delete items if order is deleted

            // More detailed OrderItem configuration
            builder.Entity<OrderItem>()
                .HasOne(i => i.Product)
                .WithMany() // Product doesn't need a 'Items' collection
                .HasForeignKey(i => i.ProductId)
                .OnDelete(DeleteBehavior.Restrict); // Don't allow deleting a product if it's in an order

            // Migrations turn HasData rows into InsertData, UpdateData or DeleteData operations
            // matched by primary key. That is why every seed row here and below sets an explicit
            // Id, and why foreign keys such as PricingPlanId, StateId and DistrictId point at
            // seeded ids. Values must be constant: CreatedAt uses a fixed UTC DateTime, whereas
            // DateTime.Now would differ on each build and show as a pending model change. Changing
            // product 2's Price from 299.00m to 349.00m yields an UpdateData for that row in the
            // next migration.
            builder.Entity<Product>().HasData(
                new Product { Id = 1, Code = "10", Name = "Admin Dashboard Template", Description = "A complete Blazor admin dashboard", Price = 499.00m, IsMobileApp = false , ImageUrl= "https://picsum.photos/400/300", FileUrl = "#", CreatedAt = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc),DiscountAmount= 100,Commission= 100 },
                new Product { Id = 2, Code = "11", Name = "Fitness Tracking App", Description = "Mobile app for tracking workouts", Price = 299.00m, IsMobileApp = true, ImageUrl= "https://picsum.photos/400/301", FileUrl = "#", CreatedAt = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc) , DiscountAmount = 150, Commission = 50 },
                new Product { Id = 3, Code = "12", Name = "Receipt Generator", Description = "Desktop app to generate and print receipts", Price = 199.00m, IsMobileApp = false, ImageUrl= "https://picsum.photos/400/302", FileUrl = "#", CreatedAt = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc) , DiscountAmount = 50, Commission = 50 },
                new Product { Id = 4, Code = "13", Name = "LantezaERP Suite", Description = "All-in-one ERP solution for modern businesses", Price = 9999.00m, IsMobileApp = false, ImageUrl = "https://picsum.photos/400/303", FileUrl = "#", CreatedAt = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), DiscountAmount = 2000, Commission = 1000 }
            );

            // Seed PricingPlan data
            builder.Entity<PricingPlan>().HasData(
                new PricingPlan { 
                    Id = 1, 
                    Name = "Starter", 
                    Description = "Perfect for small businesses getting started with ERP",
                    MonthlyPrice = 999m,
                    AnnualPrice = 799m,
                    IsMostPopular = false
                },
                new PricingPlan { 
                    Id = 2, 
                    Name = "Professional", 
                    Description = "For growing businesses that need advanced capabilities",
                    MonthlyPrice = 2499m,
                    AnnualPrice = 1999m,
                    IsMostPopular = true
                },
                new PricingPlan { 
                    Id = 3, 
                    Name = "Enterprise", 
                    Description = "For large organizations with custom requirements",
                    MonthlyPrice = 4999m,
                    AnnualPrice = 3999m,
                    IsMostPopular = false
                }
            );

            // Seed PricingFeature data
            builder.Entity<PricingFeature>().HasData(
                // Starter Plan Features
                new PricingFeature { Id = 1, PricingPlanId = 1, Name = "1 User License", IsIncluded = true },
                new PricingFeature { Id = 2, PricingPlanId = 1, Name = "Basic Inventory Management", IsIncluded = true },
                new PricingFeature { Id = 3, PricingPlanId = 1, Name = "GST-Compliant Invoicing", IsIncluded = true },
                new PricingFeature { Id = 4, PricingPlanId = 1, Name = "Basic Financial Reports", IsIncluded = true },
                new PricingFeature { Id = 5, PricingPlanId = 1, Name = "Email Support", IsIncluded = true },
                new PricingFeature { Id = 6, PricingPlanId = 1, Name = "5GB Cloud Storage", IsIncluded = true },

                // Professional Plan Features
                new PricingFeature { Id = 7, PricingPlanId = 2, Name = "5 User Licenses", IsIncluded = true },
                new PricingFeature { Id = 8, PricingPlanId = 2, Name = "Advanced Inventory with Barcodes", IsIncluded = true },
                new PricingFeature { Id = 9, PricingPlanId = 2, Name = "Automated Accounting", IsIncluded = true },
                new PricingFeature { Id = 10, PricingPlanId = 2, Name = "Full CRM Suite", IsIncluded = true },
                new PricingFeature { Id = 11, PricingPlanId = 2, Name = "Multi-Branch Support", IsIncluded = true },
                new PricingFeature { Id = 12, PricingPlanId = 2, Name = "Priority Support", IsIncluded = true },
                new PricingFeature { Id = 13, PricingPlanId = 2, Name = "50GB Cloud Storage", IsIncluded = true },

                // Enterprise Plan Features
                new PricingFeature { Id = 14, PricingPlanId = 3, Name = "Unlimited Users", IsIncluded = true },
                new PricingFeature { Id = 15, PricingPlanId = 3, Name = "All Professional Features", IsIncluded = true },
                new PricingFeature { Id = 16, PricingPlanId = 3, Name = "REST API Access", IsIncluded = true },
                new PricingFeature { Id = 17, PricingPlanId = 3, Name = "Custom Integrations", IsIncluded = true },
                new PricingFeature { Id = 18, PricingPlanId = 3, Name = "Dedicated Account Manager", IsIncluded = true },
                new PricingFeature { Id = 19, PricingPlanId = 3, Name = "White-Label Options", IsIncluded = true },
                new PricingFeature { Id = 20, PricingPlanId = 3, Name = "Unlimited Cloud Storage", IsIncluded = true }
            );
        
            // Seed State data
            builder.Entity<State>().HasData(
                new State { Id = 1, Name = "Jammu and Kashmir"},
                new State { Id = 2, Name = "Himachal Pradesh"},
                new State { Id = 3, Name = "Punjab"},
                new State { Id = 4, Name = "Chandigarh"},
                new State { Id = 5, Name = "Uttarakhand"},
                new State { Id = 6, Name = "Haryana"},
                new State { Id = 7, Name = "Delhi"},
                new State { Id = 8, Name = "Rajasthan"},
                new State { Id = 9, Name = "Uttar Pradesh"},
                new State { Id = 10, Name = "Bihar"},
                new State { Id = 11, Name = "Sikkim"},
                new State { Id = 12, Name = "Arunachal Pradesh"},
                new State { Id = 13, Name = "Nagaland"},
                new State { Id = 14, Name = "Manipur"},
                new State { Id = 15, Name = "Mizoram"},
                new State { Id = 16, Name = "Tripura"},
                new State { Id = 17, Name = "Meghalaya"},
                new State { Id = 18, Name = "Assam"},
                new State { Id = 19, Name = "West Bengal"},
                new State { Id = 20, Name = "Jharkhand"},
                new State { Id = 21, Name = "Odisha"},
                new State { Id = 22, Name = "Chhattisgarh"},
                new State { Id = 23, Name = "Madhya Pradesh"},
                new State { Id = 24, Name = "Gujarat"},
                new State { Id = 26, Name = "Dadra and Nagar Haveli and Daman and Diu"},
                new State { Id = 27, Name = "Maharashtra"},
                new State { Id = 29, Name = "Karnataka"},
                new State { Id = 30, Name = "Goa"},
                new State { Id = 31, Name = "Lakshadweep"},
                new State { Id = 32, Name = "Kerala"},
                new State { Id = 33, Name = "Tamil Nadu"},
                new State { Id = 34, Name = "Puducherry"},
                new State { Id = 35, Name = "Andaman and Nicobar Islands"},
                new State { Id = 36, Name = "Telangana"},
                new State { Id = 37, Name = "Andhra Pradesh"},
                new State { Id = 38, Name = "Ladakh"}
            );

            // Seed District data
            builder.Entity<District>().HasData(
                // Kerala Districts
                new District { Id = 1, StateId = 32, Name = "Thiruvananthapuram" },
                new District { Id = 2, StateId = 32, Name = "Kollam" },
                new District { Id = 3, StateId = 32, Name = "Pathanamthitta" },
                new District { Id = 4, StateId = 32, Name = "Alappuzha" },
                new District { Id = 5, StateId = 32, Name = "Kottayam" },
                new District { Id = 6, StateId = 32, Name = "Idukki" },
                new District { Id = 7, StateId = 32, Name = "Ernakulam" },
                new District { Id = 8, StateId = 32, Name = "Thrissur" },
                new District { Id = 9, StateId = 32, Name = "Palakkad" },
                new District { Id = 10, StateId = 32, Name = "Malappuram" },
                new District { Id = 11, StateId = 32, Name = "Kozhikode" },
                new District { Id = 12, StateId = 32, Name = "Wayanad" },
                new District { Id = 13, StateId = 32, Name = "Kannur" },
                new District { Id = 14, StateId = 32, Name = "Kasaragod" }
            );

            // Seed AssemblyConstituency data
            builder.Entity<AssemblyConstituency>().HasData(
                // Thiruvananthapuram Constituencies (14)
                new AssemblyConstituency { Id = 1, DistrictId = 1, Name = "Varkala" },
                new AssemblyConstituency { Id = 2, DistrictId = 1, Name = "Attingal" },
                new AssemblyConstituency { Id = 3, DistrictId = 1, Name = "Chirayinkeezhu" },
                new AssemblyConstituency { Id = 4, DistrictId = 1, Name = "Nedumangad" },
                new AssemblyConstituency { Id = 5, DistrictId = 1, Name = "Vamanapuram" },
                new AssemblyConstituency { Id = 6, DistrictId = 1, Name = "Kazhakkoottam" },
                new AssemblyConstituency { Id = 7, DistrictId = 1, Name = "Vattiyoorkavu" },
                new AssemblyConstituency { Id = 8, DistrictId = 1, Name = "Thiruvananthapuram" },
                new AssemblyConstituency { Id = 9, DistrictId = 1, Name = "Nemom" },
                new AssemblyConstituency { Id = 10, DistrictId = 1, Name = "Aruvikkara" },
                new AssemblyConstituency { Id = 11, DistrictId = 1, Name = "Parassala" },
                new AssemblyConstituency { Id = 12, DistrictId = 1, Name = "Kattakkada" },
                new AssemblyConstituency { Id = 13, DistrictId = 1, Name = "Kovalam" },
                new AssemblyConstituency { Id = 14, DistrictId = 1, Name = "Neyyattinkara" },
                
                // Kollam Constituencies (11)
                new AssemblyConstituency { Id = 15, DistrictId = 2, Name = "Karunagappally" },
                new AssemblyConstituency { Id = 16, DistrictId = 2, Name = "Chavara" },
                new AssemblyConstituency { Id = 17, DistrictId = 2, Name = "Kunnathur" },
                new AssemblyConstituency { Id = 18, DistrictId = 2, Name = "Kottarakkara" },
                new AssemblyConstituency { Id = 19, DistrictId = 2, Name = "Pathanapuram" },
                new AssemblyConstituency { Id = 20, DistrictId = 2, Name = "Punalur" },
                new AssemblyConstituency { Id = 21, DistrictId = 2, Name = "Chadayamangalam" },
                new AssemblyConstituency { Id = 22, DistrictId = 2, Name = "Kundara" },
                new AssemblyConstituency { Id = 23, DistrictId = 2, Name = "Kollam" },
                new AssemblyConstituency { Id = 24, DistrictId = 2, Name = "Eravipuram" },
                new AssemblyConstituency { Id = 25, DistrictId = 2, Name = "Chathannoor" },
                
                // Pathanamthitta Constituencies (5)
                new AssemblyConstituency { Id = 26, DistrictId = 3, Name = "Thiruvalla" },
                new AssemblyConstituency { Id = 27, DistrictId = 3, Name = "Ranni" },
                new AssemblyConstituency { Id = 28, DistrictId = 3, Name = "Aranmula" },
                new AssemblyConstituency { Id = 29, DistrictId = 3, Name = "Konni" },
                new AssemblyConstituency { Id = 30, DistrictId = 3, Name = "Adoor" },
                
                // Alappuzha Constituencies (9)
                new AssemblyConstituency { Id = 31, DistrictId = 4, Name = "Aroor" },
                new AssemblyConstituency { Id = 32, DistrictId = 4, Name = "Cherthala" },
                new AssemblyConstituency { Id = 33, DistrictId = 4, Name = "Alappuzha" },
                new AssemblyConstituency { Id = 34, DistrictId = 4, Name = "Ambalappuzha" },
                new AssemblyConstituency { Id = 35, DistrictId = 4, Name = "Kuttanad" },
                new AssemblyConstituency { Id = 36, DistrictId = 4, Name = "Haripad" },
                new AssemblyConstituency { Id = 37, DistrictId = 4, Name = "Kayamkulam" },
                new AssemblyConstituency { Id = 38, DistrictId = 4, Name = "Mavelikara" },
                new AssemblyConstituency { Id = 39, DistrictId = 4, Name = "Chengannur" },
                
                // Kottayam Constituencies (9)
                new AssemblyConstituency { Id = 40, DistrictId = 5, Name = "Changanassery" },
                new AssemblyConstituency { Id = 41, DistrictId = 5, Name = "Kanjirappally" },
                new AssemblyConstituency { Id = 42, DistrictId = 5, Name = "Poonjar" },
                new AssemblyConstituency { Id = 43, DistrictId = 5, Name = "Pala" },
                new AssemblyConstituency { Id = 44, DistrictId = 5, Name = "Kaduthuruthy" },
                new AssemblyConstituency { Id = 45, DistrictId = 5, Name = "Vaikom" },
                new AssemblyConstituency { Id = 46, DistrictId = 5, Name = "Ettumanoor" },
                new AssemblyConstituency { Id = 47, DistrictId = 5, Name = "Kottayam" },
                new AssemblyConstituency { Id = 48, DistrictId = 5, Name = "Puthuppally" },
                
                // Idukki Constituencies (5)
                new AssemblyConstituency { Id = 49, DistrictId = 6, Name = "Devikulam" },
                new AssemblyConstituency { Id = 50, DistrictId = 6, Name = "Udumbanchola" },
                new AssemblyConstituency { Id = 51, DistrictId = 6, Name = "Thodupuzha" },
                new AssemblyConstituency { Id = 52, DistrictId = 6, Name = "Idukki" },
                new AssemblyConstituency { Id = 53, DistrictId = 6, Name = "Peerumade" },
                
                // Ernakulam Constituencies (14)
                new AssemblyConstituency { Id = 54, DistrictId = 7, Name = "Perumbavoor" },
                new AssemblyConstituency { Id = 55, DistrictId = 7, Name = "Angamaly" },
                new AssemblyConstituency { Id = 56, DistrictId = 7, Name = "Aluva" },
                new AssemblyConstituency { Id = 57, DistrictId = 7, Name = "Kalamassery" },
                new AssemblyConstituency { Id = 58, DistrictId = 7, Name = "Paravur" },
                new AssemblyConstituency { Id = 59, DistrictId = 7, Name = "Vypin" },
                new AssemblyConstituency { Id = 60, DistrictId = 7, Name = "Kochi" },
                new AssemblyConstituency { Id = 61, DistrictId = 7, Name = "Thrippunithura" },
                new AssemblyConstituency { Id = 62, DistrictId = 7, Name = "Ernakulam" },
                new AssemblyConstituency { Id = 63, DistrictId = 7, Name = "Thrikkakara" },
                new AssemblyConstituency { Id = 64, DistrictId = 7, Name = "Kunnathunad" },
                new AssemblyConstituency { Id = 65, DistrictId = 7, Name = "Piravom" },
                new AssemblyConstituency { Id = 66, DistrictId = 7, Name = "Muvattupuzha" },
                new AssemblyConstituency { Id = 67, DistrictId = 7, Name = "Kothamangalam" },
                
                // Thrissur Constituencies (13)
                new AssemblyConstituency { Id = 68, DistrictId = 8, Name = "Chelakkara" },
                new AssemblyConstituency { Id = 69, DistrictId = 8, Name = "Kunnamkulam" },
                new AssemblyConstituency { Id = 70, DistrictId = 8, Name = "Guruvayoor" },
                new AssemblyConstituency { Id = 71, DistrictId = 8, Name = "Manalur" },
                new AssemblyConstituency { Id = 72, DistrictId = 8, Name = "Wadakkanchery" },
                new AssemblyConstituency { Id = 73, DistrictId = 8, Name = "Ollur" },
                new AssemblyConstituency { Id = 74, DistrictId = 8, Name = "Thrissur" },
                new AssemblyConstituency { Id = 75, DistrictId = 8, Name = "Nattika" },
                new AssemblyConstituency { Id = 76, DistrictId = 8, Name = "Kaipamangalam" },
                new AssemblyConstituency { Id = 77, DistrictId = 8, Name = "Irinjalakuda" },
                new AssemblyConstituency { Id = 78, DistrictId = 8, Name = "Pudukkad" },
                new AssemblyConstituency { Id = 79, DistrictId = 8, Name = "Chalakudy" },
                new AssemblyConstituency { Id = 80, DistrictId = 8, Name = "Kodungallur" },
                
                // Palakkad Constituencies (12)
                new AssemblyConstituency { Id = 81, DistrictId = 9, Name = "Thrithala" },
                new AssemblyConstituency { Id = 82, DistrictId = 9, Name = "Pattambi" },
                new AssemblyConstituency { Id = 83, DistrictId = 9, Name = "Shornur" },
                new AssemblyConstituency { Id = 84, DistrictId = 9, Name = "Ottapalam" },
                new AssemblyConstituency { Id = 85, DistrictId = 9, Name = "Kongad" },
                new AssemblyConstituency { Id = 86, DistrictId = 9, Name = "Mannarkkad" },
                new AssemblyConstituency { Id = 87, DistrictId = 9, Name = "Malampuzha" },
                new AssemblyConstituency { Id = 88, DistrictId = 9, Name = "Palakkad" },
                new AssemblyConstituency { Id = 89, DistrictId = 9, Name = "Tarur" },
                new AssemblyConstituency { Id = 90, DistrictId = 9, Name = "Chittur" },
                new AssemblyConstituency { Id = 91, DistrictId = 9, Name = "Nenmara" },
                new AssemblyConstituency { Id = 92, DistrictId = 9, Name = "Alathur" },
                
                // Malappuram Constituencies (16)
                new AssemblyConstituency { Id = 93, DistrictId = 10, Name = "Kondotty" },
                new AssemblyConstituency { Id = 94, DistrictId = 10, Name = "Eranad" },
                new AssemblyConstituency { Id = 95, DistrictId = 10, Name = "Nilambur" },
                new AssemblyConstituency { Id = 96, DistrictId = 10, Name = "Wandoor" },
                new AssemblyConstituency { Id = 97, DistrictId = 10, Name = "Manjeri" },
                new AssemblyConstituency { Id = 98, DistrictId = 10, Name = "Perinthalmanna" },
                new AssemblyConstituency { Id = 99, DistrictId = 10, Name = "Mankada" },
                new AssemblyConstituency { Id = 100, DistrictId = 10, Name = "Malappuram" },
                new AssemblyConstituency { Id = 101, DistrictId = 10, Name = "Vengara" },
                new AssemblyConstituency { Id = 102, DistrictId = 10, Name = "Vallikkunnu" },
                new AssemblyConstituency { Id = 103, DistrictId = 10, Name = "Tirurangadi" },
                new AssemblyConstituency { Id = 104, DistrictId = 10, Name = "Tanur" },
                new AssemblyConstituency { Id = 105, DistrictId = 10, Name = "Tirur" },
                new AssemblyConstituency { Id = 106, DistrictId = 10, Name = "Kottakkal" },
                new AssemblyConstituency { Id = 107, DistrictId = 10, Name = "Thavanur" },
                new AssemblyConstituency { Id = 108, DistrictId = 10, Name = "Ponnani" },
                
                // Kozhikode Constituencies (13)
                new AssemblyConstituency { Id = 109, DistrictId = 11, Name = "Vadakara" },
                new AssemblyConstituency { Id = 110, DistrictId = 11, Name = "Kuttiadi" },
                new AssemblyConstituency { Id = 111, DistrictId = 11, Name = "Nadapuram" },
                new AssemblyConstituency { Id = 112, DistrictId = 11, Name = "Koyilandy" },
                new AssemblyConstituency { Id = 113, DistrictId = 11, Name = "Perambra" },
                new AssemblyConstituency { Id = 114, DistrictId = 11, Name = "Balusseri" },
                new AssemblyConstituency { Id = 115, DistrictId = 11, Name = "Elathur" },
                new AssemblyConstituency { Id = 116, DistrictId = 11, Name = "Kozhikode North" },
                new AssemblyConstituency { Id = 117, DistrictId = 11, Name = "Kozhikode South" },
                new AssemblyConstituency { Id = 118, DistrictId = 11, Name = "Beypore" },
                new AssemblyConstituency { Id = 119, DistrictId = 11, Name = "Kunnamangalam" },
                new AssemblyConstituency { Id = 120, DistrictId = 11, Name = "Koduvally" },
                new AssemblyConstituency { Id = 121, DistrictId = 11, Name = "Thiruvambady" },
                
                // Wayanad Constituencies (3)
                new AssemblyConstituency { Id = 122, DistrictId = 12, Name = "Mananthavady" },
                new AssemblyConstituency { Id = 123, DistrictId = 12, Name = "Sulthan Bathery" },
                new AssemblyConstituency { Id = 124, DistrictId = 12, Name = "Kalpetta" },
                
                // Kannur Constituencies (11)
                new AssemblyConstituency { Id = 125, DistrictId = 13, Name = "Payyanur" },
                new AssemblyConstituency { Id = 126, DistrictId = 13, Name = "Kalliasseri" },
                new AssemblyConstituency { Id = 127, DistrictId = 13, Name = "Taliparamba" },
                new AssemblyConstituency { Id = 128, DistrictId = 13, Name = "Irikkur" },
                new AssemblyConstituency { Id = 129, DistrictId = 13, Name = "Azhikode" },
                new AssemblyConstituency { Id = 130, DistrictId = 13, Name = "Kannur" },
                new AssemblyConstituency { Id = 131, DistrictId = 13, Name = "Dharmadam" },
                new AssemblyConstituency { Id = 132, DistrictId = 13, Name = "Thalassery" },
                new AssemblyConstituency { Id = 133, DistrictId = 13, Name = "Kuthuparamba" },
                new AssemblyConstituency { Id = 134, DistrictId = 13, Name = "Mattannur" },
                new AssemblyConstituency { Id = 135, DistrictId = 13, Name = "Peravoor" },
                
                // Kasaragod Constituencies (5)
                new AssemblyConstituency { Id = 136, DistrictId = 14, Name = "Manjeshwar" },
                new AssemblyConstituency { Id = 137, DistrictId = 14, Name = "Kasaragod" },
                new AssemblyConstituency { Id = 138, DistrictId = 14, Name = "Udma" },
                new AssemblyConstituency { Id = 139, DistrictId = 14, Name = "Kanhangad" },
                new AssemblyConstituency { Id = 140, DistrictId = 14, Name = "Trikaripur" }
            );
        }
    }
}
