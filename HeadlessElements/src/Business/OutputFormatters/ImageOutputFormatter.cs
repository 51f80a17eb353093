/*
 * Writes a byte-array action result to the response body unchanged when content negotiation picks
 * PNG, JPEG or BMP. The bytes are never converted, so they must already be in the chosen format.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Formatters;
using System;
using System.Threading.Tasks;

namespace HeadlessElements.Business.OutputFormatters;
public class ImageOutputFormatter : OutputFormatter
{
    public ImageOutputFormatter()
    {
        SupportedMediaTypes.Add(Microsoft.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/png"));
        SupportedMediaTypes.Add(Microsoft.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/jpeg"));
        SupportedMediaTypes.Add(Microsoft.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/bmp"));
    }

    protected override bool CanWriteType(Type type)
    {
        // Any byte[] result qualifies, whatever its content.
        return typeof(byte[]).IsAssignableFrom(type);
    }

    public override async Task WriteResponseBodyAsync(OutputFormatterWriteContext context)
    {
        var response = context.HttpContext.Response;
        var image = context.Object as byte[];


        // A null result writes nothing and leaves the body empty.
        if (image != null)
        {
            await response.Body.WriteAsync(image, 0, image.Length);
            return;
        }
    }
}
