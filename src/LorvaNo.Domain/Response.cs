/*
 * Reports success or failure with a message and an optional payload, null by default.
 */
namespace LorvaNo.Domain
{
    public record Response(bool IsSuccess, string Message,
                    object? Data = null)
    {
    }
}
