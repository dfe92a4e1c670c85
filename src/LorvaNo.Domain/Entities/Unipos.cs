/*
 * A row with an activation key, a terminal, an update time and two flags, tied to no other table
 * by any foreign key.
 */
namespace LorvaNo.Domain.Entities;

public class Unipos
{
    public int Id { get; set; }
    public string? ActivationKey { get; set; }
    public string? Terminal { get; set; }
    public DateTime Updated { get; set; }
    public bool IsNew { get; set; }
    public bool IsZatcaEnabled { get; set; }
}
