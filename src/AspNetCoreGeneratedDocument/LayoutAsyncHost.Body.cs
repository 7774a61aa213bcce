/*
 * Writes the shared page frame around a content page's output. When embed is false it first writes
 * a header with a brand link, a navigation element, a language select and a theme button. It then
 * wraps RenderBody's output in main. After that it writes either a credit link (embed true) or
 * footer partials, an install banner and an install dialog (embed false). Each tag-helper element
 * uses the same steps on Page's shared execution context: Begin a scope, create and attach
 * helpers, set properties and attributes, run them, fill content from the child delegate if no
 * helper changed it, write it, then End. The child-content methods passed to Begin run while that
 * scope is current, so their own Begin/End calls must balance for End here to restore the right
 * context.
 */
namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    
    internal sealed partial class Views_Shared__Layout
    {
        private sealed partial class LayoutAsyncHost
        {
            #pragma warning disable 1998
            /// <summary>
            /// Renders the layout's markup into Page's output in statement order. Each tag-helper
            /// run is awaited before the next write, so the order of statements is the order of the
            /// markup. The embed flag chooses between two shapes: a bare frame with a trailing
            /// credit paragraph, or the full header, footer partials and install UI.
            /// </summary>
            internal async global::System.Threading.Tasks.Task WriteLayoutBody()
            {
                Page.WriteLiteral("\n");
                // When embed is true this whole header block is skipped. None of its partials,
                // brand link, navigation, language select or theme button is written.
                if (!embed)
                {
                    Page.WriteLiteral("    ");
                    // Begin pushes a new execution context for a self-closing partial element and
                    // makes it Page's current one. The empty lambda is the child content, because
                    // a self-closing tag has none. Each Begin in this method is paired with an End
                    // after the output is written.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78580801", async() => {
                    }
                    );
                    // A fresh PartialTagHelper is created for this element and stored in Page's
                    // field. Each later partial overwrites that field, so the instance only
                    // matters through the context it is added to.
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
                    // The partial name is read from a preset attribute object, cast to string, and
                    // the same object is registered on the context. This keeps the attribute list
                    // and the property in step.
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_23.Value;
                    Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_23);
                    // RunAsync lets every helper attached to the current context process the
                    // element. For a partial helper, that means locating the named partial view
                    // and rendering it into the output.
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    // SetOutputContentAsync runs the child-content delegate and puts its result
                    // into the output only when no helper has set content already. If a helper did
                    // set content, the delegate is not run and its markup does not appear.
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    // Writes whatever the helpers left in the output (tag name, attributes and
                    // content) at this exact point in the stream.
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    // End pops this element's context and returns the enclosing one. Assigning it
                    // back keeps Page's current context correct for the next element and for any
                    // scope this method is nested in.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n    <header class=\"masthead\">\n        <div class=\"frame header-grid\">\n            <a class=\"brand\"");
                    // The href is written through BeginWriteAttribute, WriteAttributeValue and
                    // EndWriteAttribute with a single value part. Url.Content turns "~/" into the
                    // application root including any path base; with a path base of /app the link
                    // becomes href="/app/". The false flag makes the value HTML-encoded rather
                    // than written as a literal.
                    Page.BeginWriteAttribute("href", " href=\"", 2882, "\"", 2907, 1);
                    Page.WriteAttributeValue("", 2889, Page.Url.Content("~/"), 2889, 18, false);
                    Page.EndWriteAttribute();
                    // data-no-translate is written here as a bare attribute name on the anchor,
                    // with no value.
                    Page.WriteLiteral(" data-no-translate>\n                ");
                    // A second self-closing partial sits inside the brand anchor. It follows the
                    // same push, run, write and pop sequence, and its name comes from
                    // attribute_24.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78582538", async() => {
                    }
                    );
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_24.Value;
                    Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_24);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n                <span class=\"brand-name\">NetGauge.example</span>\n            </a>\n            ");
                    // The nav element takes its child content from StartWriteNavigationLinks, and
                    // LocaleTagHelper runs on it before it is written.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("nav", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78583818", StartWriteNavigationLinks);
                    // Each element gets its own new LocaleTagHelper. The field on Page only holds
                    // the most recent instance.
                    Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                    // These three are plain HTML attributes. They bind no helper property, but
                    // they are copied to the output and are visible to LocaleTagHelper while it
                    // runs.
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_37);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_38);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_39);
                    // LocaleTagHelper runs before the navigation links are read. The links only
                    // reach the output through the content step below, unless the helper fetches
                    // or replaces the child content itself.
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n            <div class=\"preferences\">\n                ");
                    // The select's child content comes from StartWriteLanguageOptions.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("select", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78598336", StartWriteLanguageOptions);
                    // The select gets the same locale helper and three preset attributes before a
                    // fourth attribute is built inline.
                    Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_41);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_42);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_43);
                    // Nothing is written between BeginWriteTagHelperAttribute and
                    // EndWriteTagHelperAttribute, so the buffer holds an empty value. Html.Raw
                    // stops that buffer from being encoded a second time.
                    // HtmlAttributeValueStyle.Minimized makes the output show the bare name
                    // data-no-translate with no ="..." part.
                    Page.BeginWriteTagHelperAttribute();
                    Page.__tagHelperStringValueBuffer = Page.EndWriteTagHelperAttribute();
                    Page.__tagHelperExecutionContext.AddHtmlAttribute("data-no-translate", Page.Html.Raw(Page.__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n                ");
                    // The theme button's content comes from WriteThemeToggleIcons. attribute_45 is
                    // also added to the install banner's close button further down, so changing
                    // that shared attribute object affects both buttons.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("button", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785101216", WriteThemeToggleIcons);
                    Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                    // Five preset attributes are added in this order, and that order is the order
                    // they appear in on the rendered button.
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_44);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_45);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_46);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_47);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_48);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    // Closes the preferences group, the header grid and the header. This is the
                    // last markup written only when embed is false.
                    Page.WriteLiteral("\n            </div>\n        </div>\n    </header>\n");
                }
                // main is written in both modes, so the content page's output sits inside the same
                // frame class whether or not the header was emitted.
                Page.WriteLiteral("    <main class=\"frame\">\n        ");
                // RenderBody writes the content page's own output here. The view engine raises an
                // error for a layout that never calls it, so moving this call inside a condition
                // would break requests that skip that branch.
                Page.Write(Page.RenderBody());
                Page.WriteLiteral("\n");
                // object.Equals compares strings by value and is case-sensitive. For example,
                // "home" or a missing key (null) renders the partial, "test" or "nodes" skip it,
                // and "Test" still renders it. A non-string value such as the integer 5 never
                // equals either string, so it renders the partial too.
                if (!object.Equals(Page.ViewData["Page"], "test") && !object.Equals(Page.ViewData["Page"], "nodes"))
                {
                    Page.WriteLiteral("            ");
                    // A self-closing partial named by attribute_49 is written inside main, after
                    // the page body, using the same push, run, write and pop steps.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785103849", async() => {
                    }
                    );
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_49.Value;
                    Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_49);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n");
                }
                Page.WriteLiteral("    </main>\n");
                // Exactly one branch runs. embed true gives only the credit paragraph after main;
                // embed false gives the three partials, the install banner and the install dialog
                // instead.
                if (embed)
                {
                    Page.WriteLiteral("        <p class=\"embed-credit\">");
                    // The credit anchor's text comes from WritePoweredByFooter, and
                    // LocaleTagHelper processes the anchor before it is written.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785105492", WritePoweredByFooter);
                    Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                    // The href is built on the tag-helper context rather than written directly, so
                    // LocaleTagHelper sees it among the element's attributes and the output
                    // carries it. One value part, Catalog.Origin, is added. The false flag marks
                    // it as a value to be HTML-encoded instead of written literally.
                    Page.BeginAddHtmlAttributeValues(Page.__tagHelperExecutionContext, "href", 1, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    Page.AddHtmlAttributeValue("", 5644, Page.Catalog.Origin, 5644, 15, false);
                    Page.EndAddHtmlAttributeValues(Page.__tagHelperExecutionContext);
                    // These preset attributes are added after href, so href comes first in the
                    // anchor's attribute order.
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_50);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_51);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_52);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    // Closes the credit paragraph right after the anchor, with no whitespace
                    // between them.
                    Page.WriteLiteral("</p>\n");
                }
                else
                {
                    Page.WriteLiteral("    ");
                    // Three self-closing partials follow one another, named by attributes 53, 54
                    // and 55. Each is pushed, run, written and popped before the next one begins,
                    // so their order here is their order in the page.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785107481", async() => {
                    }
                    );
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_53.Value;
                    Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_53);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n    ");
                    // Second of the three footer partials, named by attribute_54. It is separated
                    // from the first by a newline and indent literal.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785108672", async() => {
                    }
                    );
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_54.Value;
                    Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_54);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n    ");
                    // Third footer partial, named by attribute_55. The install banner markup
                    // follows it directly.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785109863", async() => {
                    }
                    );
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_55.Value;
                    Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_55);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    // The banner opens with the hidden attribute, so browsers do not display it
                    // while that attribute is present. Its ids and classes are fixed literals
                    // here, so anything that looks them up by id depends on these exact strings.
                    Page.WriteLiteral("\n    <aside id=\"install-banner\" class=\"install-banner\" hidden>\n        <button type=\"button\" id=\"install-action\" class=\"install-action\">\n            ");
                    // Two helpers share this img context. UrlResolutionTagHelper resolves
                    // app-relative URLs, and ImageTagHelper takes src from attribute_56.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("img", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785111210", async() => {
                    }
                    );
                    Page.__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.UrlResolutionTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper);
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_ImageTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ImageTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_ImageTagHelper);
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_ImageTagHelper.Src = (string)__tagHelperAttribute_56.Value;
                    Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_56);
                    // AppendVersion true makes ImageTagHelper add a version query value, derived
                    // from the file's content, to src. A changed image therefore gets a new URL.
                    // The setting is also recorded on the context as the asp-append-version
                    // attribute.
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_ImageTagHelper.AppendVersion = true;
                    Page.__tagHelperExecutionContext.AddTagHelperAttribute("asp-append-version", Page.__Microsoft_AspNetCore_Mvc_TagHelpers_ImageTagHelper.AppendVersion, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    // Three preset HTML attributes follow src. They are copied to the img output
                    // and bind no helper property.
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_57);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_58);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_59);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n            ");
                    // The span's text comes from WriteInstallAppLink. attribute_60 is added here
                    // and again on the dialog heading, so both carry the same attribute.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("span", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785113460", WriteInstallAppLink);
                    Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_60);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    // An inline SVG icon follows the label, and then the literal closes the
                    // install-action button.
                    Page.WriteLiteral("\n            <svg viewBox=\"0 0 24 24\" width=\"18\" height=\"18\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" aria-hidden=\"true\"><path d=\"M12 3v11m-4-4 4 4 4-4M5 15v5h14v-5\"/></svg>\n        </button>\n        ");
                    // The close button's content comes from WriteCloseButton. It reuses
                    // attribute_45 from the theme button and adds four attributes of its own.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("button", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785114788", WriteCloseButton);
                    Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_45);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_61);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_62);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_63);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_64);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    // Adds an empty aria-hidden countdown div, closes the banner and opens the
                    // dialog. aria-labelledby names the dialog by the element whose id is
                    // install-ios-title, so that id has to stay in step with the heading's
                    // attributes.
                    Page.WriteLiteral("\n        <div class=\"install-countdown\" aria-hidden=\"true\"></div>\n    </aside>\n    <dialog id=\"install-ios\" aria-labelledby=\"install-ios-title\">\n        <div class=\"dialog-top\">");
                    // The heading's text comes from WriteInstallAppTitle. It carries attribute_65
                    // and the same attribute_60 object as the banner's span.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("h2", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785116404", WriteInstallAppTitle);
                    Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_65);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_60);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n            ");
                    // The form gets both FormTagHelper and RenderAtEndOfFormTagHelper on one
                    // context, and its content comes from StartWriteDismissButton. The second
                    // helper lets content queued by helpers inside the form be written before the
                    // closing tag.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785117602", StartWriteDismissButton);
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
                    // The method comes from attribute_67. Setting Antiforgery to false stops
                    // FormTagHelper from adding its hidden antiforgery token field to this form.
                    // The setting is also recorded as the asp-antiforgery attribute.
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_67.Value;
                    Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_67);
                    Page.__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Antiforgery = false;
                    Page.__tagHelperExecutionContext.AddTagHelperAttribute("asp-antiforgery", Page.__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Antiforgery, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n        </div>\n        <ol>\n            ");
                    // Each list item is a separate scope with LocaleTagHelper and one preset
                    // attribute. This first item's text comes from WriteSafariShareHint.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("li", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785120987", WriteSafariShareHint);
                    Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_68);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    Page.WriteLiteral("\n            ");
                    // The second list item's text comes from WriteAddToHomeHint. It is written
                    // after the first item, so the ordered list numbers it second.
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("li", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785122115", WriteAddToHomeHint);
                    Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                    Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                    Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_69);
                    await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                    if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Page.Write(Page.__tagHelperExecutionContext.Output);
                    Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                    // Closes the list and the dialog. This is the last markup written in the
                    // branch where embed is false.
                    Page.WriteLiteral("\n        </ol>\n    </dialog>\n");
                }
            }
            #pragma warning restore 1998
        }
    }
}
