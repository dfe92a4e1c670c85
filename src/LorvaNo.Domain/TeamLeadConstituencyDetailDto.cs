/*
 * Immutable record for one constituency, holding its district and state names, an IsOccupaid flag
 * and the employees assigned to it.
 */
namespace LorvaNo.Domain;

public record TeamLeadConstituencyDetailDto(
    int                     Id,
    string                  Name,
    int                     DistrictId,
    string                  DistrictName,
    string                  StateName,
    bool                    IsOccupaid,
    List<AssignedEmployeeDto> AssignedEmployees
);
