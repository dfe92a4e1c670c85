/*
 * Immutable positional record reporting a success flag, status, order number, activation key and
 * message for a session.
 */
namespace LorvaNo.Domain;

public record SessionStatusResponse(
    bool Succeeded,
    string Status,
    string OrderNumber,
    string ActivationKey,
    string Message
);
