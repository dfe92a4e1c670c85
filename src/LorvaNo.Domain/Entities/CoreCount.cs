/*
 * A single identity Id and an integer Count, read and written through ICoreCountRepository.
 */
namespace LorvaNo.Domain.Entities;

public class CoreCount
{
    public int Id { get; set; }
    public int Count { get; set; }
}
