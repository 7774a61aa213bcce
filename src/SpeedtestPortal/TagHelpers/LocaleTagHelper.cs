using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace SpeedtestPortal.TagHelpers;

[HtmlTargetElement(Attributes = "data-i18n")]
[HtmlTargetElement(Attributes = "data-i18n-aria")]
[HtmlTargetElement(Attributes = "data-i18n-placeholder")]
public sealed class LocaleTagHelper(SpeedtestPortal.Services.LocaleCatalog catalog) : TagHelper
{
    private readonly SpeedtestPortal.Services.LocaleCatalog _catalog = catalog;

    [ViewContext]
    [HtmlAttributeNotBound]
    public ViewContext ViewContext { get; set; } = default!;

    public override void Process(TagHelperContext context, TagHelperOutput output)
    {
        var locale = _catalog.Select(ViewContext.HttpContext);
        if (output.Attributes.TryGetAttribute("data-i18n", out var key))
        {
            output.Content.SetContent(_catalog.Text(locale, key.Value.ToString()!));
        }
        foreach (var (dataAttribute, target) in new[] { ("data-i18n-aria", "aria-label"), ("data-i18n-placeholder", "placeholder") })
        {
            if (output.Attributes.TryGetAttribute(dataAttribute, out var value))
            {
                output.Attributes.SetAttribute(target, _catalog.Text(locale, value.Value.ToString()!));
            }
        }
    }
}
