namespace LorvaNo.Web.Endpoints;

public static class TeamLeadEndpoints
{
    public static void AddTeamLeadServices(this IServiceCollection services)
    {
    }

    public static void MapTeamLeadEndpoints(this IEndpointRouteBuilder app)
    {
    }
}
