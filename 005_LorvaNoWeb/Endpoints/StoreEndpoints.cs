namespace LorvaNo.Web.Endpoints;

public static class StoreEndpoints
{
    public static void AddStoreServices(this IServiceCollection services)
    {
    }

    public static void MapStoreEndpoints(this IEndpointRouteBuilder app)
    {
    }
}
