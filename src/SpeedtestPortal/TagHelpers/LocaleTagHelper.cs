/*
 * Fills an element's text and its aria-label or placeholder attributes with catalog strings for
 * the request's locale, driven by data-i18n attributes. The locale is picked once per element
 * through catalog.Select on the current HttpContext, and each attribute value is then looked up as
 * a key with catalog.Text.
 */
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using SpeedtestPortal.Services;

namespace SpeedtestPortal.TagHelpers;

[HtmlTargetElement(Attributes = "data-i18n")]
[HtmlTargetElement(Attributes = "data-i18n-aria")]
[HtmlTargetElement(Attributes = "data-i18n-placeholder")]
public sealed class LocaleTagHelper(LocaleCatalog catalog) : TagHelper
{
    [ViewContext]
    [HtmlAttributeNotBound]
    public ViewContext ViewContext { get; set; } = default!;

    public override void Process(TagHelperContext context, TagHelperOutput output)
    {
        var locale = catalog.Select(ViewContext.HttpContext);
        if (output.Attributes.TryGetAttribute("data-i18n", out var key))
        {
            // The whole content is replaced, so any fallback text written inside the element is
            // discarded.
            output.Content.SetContent(catalog.Text(locale, key.Value.ToString()!));
        }
        // Each pair maps a data attribute holding a key to the real attribute it fills; the data
        // attribute itself stays in the output.
        foreach (var (dataAttribute, target) in new[] { ("data-i18n-aria", "aria-label"), ("data-i18n-placeholder", "placeholder") })
        {
            if (output.Attributes.TryGetAttribute(dataAttribute, out var value))
            {
                output.Attributes.SetAttribute(target, catalog.Text(locale, value.Value.ToString()!));
            }
        }
    }
}
