/*
 * Stores a device id and name with an activation key, email and product code, all optional
 * strings.
 */
namespace LorvaNo.Domain.Entities;

public class DeviceDetails
{
    public int Id { get; set; }
    public string? DeviceId { get; set; }
    public string? DeviceIdName { get; set; }
    public string? ActivationKey { get; set; }
    public string? Email { get; set; }
    public string? ProductCode { get; set; }
}
