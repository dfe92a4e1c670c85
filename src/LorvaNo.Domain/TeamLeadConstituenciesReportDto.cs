/*
 * Immutable report record that pairs two counts with a list of constituency details; the record
 * stores the counts as given and does not derive them from the list.
 */
namespace LorvaNo.Domain;

public record TeamLeadConstituenciesReportDto(
    int                                   AllocatedConstituenciesCount,
    int                                   AssignedEmployeesCount,
    List<TeamLeadConstituencyDetailDto>   Constituencies
);
