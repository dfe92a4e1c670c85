using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using System.Net.Http.Json;

namespace LorvaNo.SharedUI.Services;

public class ApiCoreCountRepository : ICoreCountRepository
{
    private readonly HttpClient _httpClient;

    public ApiCoreCountRepository(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<CoreCount> GetOrCreateCoreCountAsync()
    {
        // A failure (network error, non-success status or unreadable JSON) throws, as a failed
        // save does, so no caller takes a zero it never read for the stored count.
        var coreCount = await _httpClient.GetFromJsonAsync<CoreCount>("api/corecount");
        if (coreCount == null)
         {
             coreCount = new CoreCount
             {
                 Count = 0
             };
         }
        return coreCount;
    }

    public async Task UpdateCoreCountAsync(CoreCount coreCount)
    {
        var response = await _httpClient.PutAsJsonAsync("api/corecount", coreCount);
        // A failed save throws HttpRequestException, as a failed read does.
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// The id is ignored, since there is only one record.
    /// </summary>
    public async Task<CoreCount?> GetByIdAsync(int id) => await GetOrCreateCoreCountAsync();
    public async Task<IEnumerable<CoreCount>> GetAllAsync() => new[] { await GetOrCreateCoreCountAsync() };
    /// <summary>
    /// The predicate runs in memory, so the result holds zero or one item.
    /// </summary>
    public async Task<IEnumerable<CoreCount>> FindAsync(System.Linq.Expressions.Expression<Func<CoreCount, bool>> predicate) 
        => (await GetAllAsync()).AsQueryable().Where(predicate).ToList();
    public async Task<CoreCount> AddAsync(CoreCount entity) { await UpdateCoreCountAsync(entity); return entity; }
    public async Task UpdateAsync(CoreCount entity) => await UpdateCoreCountAsync(entity);
    public Task DeleteAsync(CoreCount entity) => Task.CompletedTask;
}
