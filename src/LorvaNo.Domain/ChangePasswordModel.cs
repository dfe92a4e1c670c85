/*
 * Immutable record pairing the current password with the requested new one.
 */
namespace LorvaNo.Domain
{
  public record ChangePasswordModel(
    string CurrentPassword,
    string NewPassword);
}
