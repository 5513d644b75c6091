/*
 * Content-Type header values for URL-encoded form posts and multipart form posts.
 */
namespace SolroRel.Net.Http
{
    public static class HttpConstants
    {
        // Http Post的内容类型
        public const string PostContentType = "application/x-www-form-urlencoded";

        public const string PostMultiPartContentType = "multipart/form-data";
    }
}
