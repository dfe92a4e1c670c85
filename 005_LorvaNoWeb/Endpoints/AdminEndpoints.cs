namespace LorvaNo.Web.Endpoints;

public static class AdminEndpoints
{
    public static void AddAdminServices(this IServiceCollection services)
    {
    }

    public static void MapAdminEndpoints(this IEndpointRouteBuilder app)
    {
    }
}
