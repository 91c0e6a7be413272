/*
 * Posts a file name, a stream and a byte array as one multipart form, and hands back the response
 * body as a stream, or null when the status is not a success.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace BriteNo
{
    public static class HttpClientExtension
    {
        public static async Task<Stream> HttpUploadAsync(this HttpClient client, string url, string filename, Stream fileStream, byte[] fileBytes)
        {
            HttpContent fileNameContent = new StringContent(filename);
            HttpContent fileStreamContent = new StreamContent(fileStream);
            HttpContent bytesContent = new ByteArrayContent(fileBytes);
            using (var formData = new MultipartFormDataContent())
            {
                formData.Add(fileNameContent, "filename", "filename");
                formData.Add(fileStreamContent, "file1", "file1");
                formData.Add(bytesContent, "file2", "file2");
                // The form and its parts are disposed when the using block ends, after the post
                // has finished.
                var response = await client.PostAsync(url, formData);
                if (!response.IsSuccessStatusCode)
                {
                    response.Dispose();
                    return null;
                }
                // On success the response is left open, because the returned stream belongs to the
                // caller.
                return await response.Content.ReadAsStreamAsync();
            }
        }
    }
}
