/*
 * Immutable value-compared record pairing a string identifier with a name.
 */
namespace LorvaNo.Domain
{
    public record CommonModel(string Id, string Name);
}
