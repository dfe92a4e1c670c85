/*
 * Immutable team-lead profile record with a string Id plus contact, application and discount-code
 * fields.
 */
namespace LorvaNo.Domain;

/// <summary>
/// JoiningDate is nullable and defaults to null when not supplied, and IsActive defaults to true,
/// so a caller can omit both.
/// </summary>
public record TeamLeadProfileDto(
    string           Id,
    string           CustomerName,
    string           UserName,
    string           Email,
    string           PhoneNumber,
    string           Address,
    string           AppliedFor,
    string           EducationalQualification,
    string           Experience,
    string           DiscountCode,
    DateTime?        JoiningDate = null,
    bool             IsActive = true
);
