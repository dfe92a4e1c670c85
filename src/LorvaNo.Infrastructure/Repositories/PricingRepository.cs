/*
 * Loads pricing plans together with their Features collection, and adds or removes single
 * features.
 */
using Microsoft.EntityFrameworkCore;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.Infrastructure.Data;

namespace LorvaNo.Infrastructure.Repositories;

public class PricingRepository : Repository<PricingPlan>, IPricingRepository
{
    public PricingRepository(ApplicationDbContext context) : base(context)
    {
    }

    public async Task<IEnumerable<PricingPlan>> GetPlansWithFeaturesAsync()
    {
        return await _context.PricingPlans
            .Include(p => p.Features)
            .ToListAsync();
    }

    /// <summary>
    /// Returns null when no plan has the id.
    /// </summary>
    public async Task<PricingPlan?> GetPlanWithFeaturesAsync(int id)
    {
        return await _context.PricingPlans
            .Include(p => p.Features)
            .FirstOrDefaultAsync(p => p.Id == id);
    }

    /// <summary>
    /// Add and delete each call SaveChangesAsync themselves, so every feature change is committed
    /// on its own.
    /// </summary>
    public async Task AddFeatureAsync(PricingFeature feature)
    {
        _context.PricingFeatures.Add(feature);
        await _context.SaveChangesAsync();
    }

    public async Task DeleteFeatureAsync(PricingFeature feature)
    {
        _context.PricingFeatures.Remove(feature);
        await _context.SaveChangesAsync();
    }
}
