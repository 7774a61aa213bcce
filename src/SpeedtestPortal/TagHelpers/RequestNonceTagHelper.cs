/*
 * Adds the per-request nonce that SecurityHeadersMiddleware stores in HttpContext.Items under
 * NonceKey to script tags marked asp-add-nonce. The marker is stripped first, then inline JSON-LD
 * blocks are skipped, and the tag is left without a nonce if no string is stored.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;
using SpeedtestPortal.Middleware;

namespace SpeedtestPortal.TagHelpers;

[HtmlTargetElement("script", Attributes = "asp-add-nonce")]
public sealed class RequestNonceTagHelper : TagHelper
{
    [HtmlAttributeName("asp-add-nonce")]
    public bool AddNonce { get; set; }

    [ViewContext]
    [HtmlAttributeNotBound]
    public ViewContext ViewContext { get; set; } = default!;

    public override void Process(TagHelperContext context, TagHelperOutput output)
    {
        // Removed before the early return so the marker never reaches the HTML, even when it is
        // false.
        output.Attributes.RemoveAll("asp-add-nonce");
        if (!AddNonce)
        {
            return;
        }

        var hasTypeAttribute = output.Attributes.TryGetAttribute("type", out var typeAttribute);
        var isJson = hasTypeAttribute
            && string.Equals(typeAttribute!.Value?.ToString(), "application/ld+json");

        // Only inline ld+json blocks are skipped; a script with that type and a src still gets a
        // nonce.
        if (!output.Attributes.ContainsName("src") && isJson)
        {
            return;
        }

        var nonce = ViewContext.HttpContext.Items[SecurityHeadersMiddleware.NonceKey] as string;
        if (nonce is null)
        {
            return;
        }

        output.Attributes.SetAttribute("nonce", nonce);
    }
}
