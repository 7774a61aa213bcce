/*
 * Renders a fixed, decorative SVG radar-style brand mark as a shared partial view, with no model
 * data, branching or per-request output. The view engine finds it through the
 * /Views/Shared/_BrandMark.cshtml path in the assembly attribute, fills the injected helper
 * properties, and then calls ExecuteAsync to write the markup; the helpers are not read here.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Views_Shared__BrandMark), @"mvc.1.0.view", @"/Views/Shared/_BrandMark.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Shared/_BrandMark.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Shared__BrandMark : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 219, 0162

        /// <summary>
        /// Writes the whole SVG as one unescaped literal, so every render produces the same output.
        /// Shapes sit in a 64-unit box centred on (32,32): rings of radius 23, 17 and 11, an eye
        /// path from x=19 through control points (32,18) and (32,46) to x=45, a pupil of radius 4,
        /// and a sweep line from the centre to (47,18). aria-hidden hides it from screen readers,
        /// so any accessible name has to come from the surrounding markup.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("<svg class=\"radar-brand\" aria-hidden=\"true\" viewBox=\"0 0 64 64\" fill=\"none\">\n    <defs><linearGradient id=\"wan-masthead-ring\" x1=\"0\" y1=\"0\" x2=\"1\" y2=\"1\"><stop stop-color=\"#27e1cb\"/><stop offset=\".48\" stop-color=\"#6aafff\"/><stop offset=\".78\" stop-color=\"#ac88fa\"/><stop offset=\"1\" stop-color=\"#ffc187\"/></linearGradient></defs>\n    <rect width=\"64\" height=\"64\" rx=\"17\" fill=\"#102334\"/>\n    <circle class=\"radar-glow\" cx=\"32\" cy=\"32\" r=\"23\"/>\n    <circle class=\"radar-ring\" cx=\"32\" cy=\"32\" r=\"23\"/>\n    <circle class=\"radar-track\" cx=\"32\" cy=\"32\" r=\"17\" stroke-dasharray=\"16 6 6 7\"/>\n    <circle class=\"radar-track radar-inner\" cx=\"32\" cy=\"32\" r=\"11\" stroke-dasharray=\"8 4\"/>\n    <path class=\"radar-eye\" d=\"M19 32q13-14 26 0-13 14-26 0Z\"/>\n    <circle class=\"radar-pupil\" cx=\"32\" cy=\"32\" r=\"4\"/>\n    <path class=\"radar-sweep\" d=\"M32 32 47 18\"/>\n</svg>\n");
        }
        #pragma warning restore 219, 0162
        /// <summary>
        /// Properties marked RazorInject are assigned by the page activator before ExecuteAsync
        /// runs; default! only silences nullable warnings until then.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
