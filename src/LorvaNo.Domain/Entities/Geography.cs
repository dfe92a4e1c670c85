/*
 * Location data linked by plain integer ids. A District names its State, an AssemblyConstituency
 * names its District, and TeamLeaderConstituency pairs a user id string with a constituency. No
 * navigation properties join these classes.
 */
namespace LorvaNo.Domain.Entities;

public class State
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? YoutubeVideoCode { get; set; }
}

public class District
{
    public int Id { get; set; }
    public int StateId { get; set; }
    public string Name { get; set; } = string.Empty;
}

public class AssemblyConstituency
{
    public int Id { get; set; }
    public int DistrictId { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsOccupaid { get; set; }
}

public class TeamLeaderConstituency
{
    public int Id { get; set; }
    public string TeamLeadUserId { get; set; } = string.Empty;
    public int AssemblyConstituencyId { get; set; }
}
