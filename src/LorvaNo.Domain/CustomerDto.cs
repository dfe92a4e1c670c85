/*
 * Immutable positional record holding a customer's identifier, name, email, phone number and
 * customer type, all as strings.
 */
namespace LorvaNo.Domain;

public record CustomerDto(
    string Id,
    string CustomerName,
    string Email,
    string PhoneNumber,
    string CustomerType
);
