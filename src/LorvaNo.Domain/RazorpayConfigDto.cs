/*
 * Immutable record carrying a Razorpay key identifier alongside a key-configured flag.
 */
namespace LorvaNo.Domain
{
  public record RazorpayConfigDto(
    string KeyId,
    bool KeyConfigured);
}
