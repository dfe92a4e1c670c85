/*
 * A named line of a pricing plan, marked included or not and tied to the plan by PricingPlanId.
 */
namespace LorvaNo.Domain.Entities;

public class PricingFeature
{
    public int Id { get; set; }
    public int PricingPlanId { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsIncluded { get; set; }
}
