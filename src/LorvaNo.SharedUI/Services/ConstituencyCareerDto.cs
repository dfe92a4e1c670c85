namespace LorvaNo.SharedUI.Services;

/// <summary>
/// DTO for Constituency Career Dashboard - shows constituency-related career applications
/// </summary>
public record ConstituencyCareerDto(
    int Id,
    string Name,
    string Email,
    string PhoneNo,
    string Address,
    string EducationalQualification,
    string ProfossionalQualification,
    string Experience,
    string AppliedFor,
    string StateName,
    string DistrictName,
    string AssemblyConstituencyName,
    bool IsActive,
    DateTime JoiningDate,
    int? AssemblyConstituencyId,
    DateTime? DateOfBirth = null,
    int? Age = null);
