/*
 * A pricing plan with separate monthly and annual prices, a most-popular flag and its feature
 * lines.
 */
namespace LorvaNo.Domain.Entities;

public class PricingPlan
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public decimal MonthlyPrice { get; set; }
    public decimal AnnualPrice { get; set; }
    public bool IsMostPopular { get; set; }
    /// <summary>
    /// Starts empty. Feature rows point back through PricingPlanId and are removed by cascade when
    /// the plan row is deleted.
    /// </summary>
    public ICollection<PricingFeature> Features { get; set; } = new List<PricingFeature>();
}
