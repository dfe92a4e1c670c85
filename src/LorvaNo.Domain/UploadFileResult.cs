/*
 * Immutable record that pairs an uploaded file's URL with a message.
 */
namespace LorvaNo.Domain
{
    public record UploadFileResult(string Url, string Message);
}
