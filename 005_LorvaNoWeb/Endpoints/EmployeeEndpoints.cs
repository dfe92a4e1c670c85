namespace LorvaNo.Web.Endpoints;

public static class EmployeeEndpoints
{
    public static void AddEmployeeServices(this IServiceCollection services)
    {
    }

    public static void MapEmployeeEndpoints(this IEndpointRouteBuilder app)
    {
    }
}
