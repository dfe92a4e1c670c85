/*
 * Immutable authentication result with success flag, token, message and role, compared by value.
 */
namespace LorvaNo.Domain
{
  public record AuthResponse(
    bool Succeeded,
    string Token,
    string Message,
    string Role);
}
