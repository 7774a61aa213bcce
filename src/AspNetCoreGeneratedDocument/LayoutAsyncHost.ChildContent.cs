/*
 * Writes the layout's navigation block and two small fragments through tag helpers, and every
 * element goes through the same steps: Begin a scope with the element's child-content delegate,
 * create and add its helpers, set bound properties and attributes, run the helpers, fill in the
 * child content only when no helper replaced it, write the output and End the scope.
 * Page.__tagHelperExecutionContext and the helper fields on Page are shared by all elements and
 * overwritten at each Begin. Each End must therefore follow its own Begin before the next element
 * starts, which also restores the enclosing element's context for nested content such as the label
 * spans inside the links.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    internal sealed partial class Views_Shared__Layout
    {
        private sealed partial class LayoutAsyncHost
        {
            #pragma warning disable 1998
            /// <summary>
            /// Renders three anchors to one controller with different actions, each marked as the
            /// current page from ViewData["Page"], then the host and embed buttons with their label
            /// spans; the literal newlines and spaces keep the view's indentation in the HTML.
            /// </summary>
            internal async global::System.Threading.Tasks.Task WriteNavigationLinksAsync()
            {
                Page.WriteLiteral("\n                ");
                // The last argument is the anchor's body, run later by SetOutputContentAsync to
                // produce the link's inner markup; the long string identifies this element within
                // the view.
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78584120", StartWriteSpeedTestItem);
                // A new AnchorTagHelper for each link; the Page field holds only the latest one,
                // so its properties must be set before the next element replaces it.
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
                Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
                // Attribute 26 gives the controller for all three links, while 27, 30 and 33 give
                // each link its action, from which the anchor helper builds the href; registering
                // the bound attribute records it in the context without writing it as markup.
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Controller = (string)__tagHelperAttribute_26.Value;
                Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_26);
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_27.Value;
                Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_27);
                // aria-current is built from a single value, and when that one value is null the
                // attribute is left out entirely, so only the current page's link carries
                // aria-current="page".
                Page.BeginAddHtmlAttributeValues(Page.__tagHelperExecutionContext, "aria-current", 1, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                // object.Equals compares by string value, so a missing "Page" entry (null) leaves
                // the link unmarked; the numbers locate the expression in the view source.
                Page.AddHtmlAttributeValue("", 3220, object.Equals(Page.ViewData["Page"], "test") ? "page" : null, 3220, 51, false);
                Page.EndAddHtmlAttributeValues(Page.__tagHelperExecutionContext);
                // An unbound attribute, copied as it stands onto the rendered anchor.
                Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_28);
                await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                // When no helper has set the content, the body delegate passed to Begin runs to
                // fill it; without this step the element would be written empty.
                if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                Page.Write(Page.__tagHelperExecutionContext.Output);
                // End pops this element's scope and hands back the enclosing context, which the
                // next Begin then replaces.
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                Page.WriteLiteral("\n                ");
                // The history link repeats the sequence; only the body delegate, the action
                // attribute, the page name compared and the extra attribute differ.
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78587610", StartWriteHistoryItem);
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
                Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Controller = (string)__tagHelperAttribute_26.Value;
                Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_26);
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_30.Value;
                Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_30);
                Page.BeginAddHtmlAttributeValues(Page.__tagHelperExecutionContext, "aria-current", 1, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                Page.AddHtmlAttributeValue("", 3529, object.Equals(Page.ViewData["Page"], "history") ? "page" : null, 3529, 54, false);
                Page.EndAddHtmlAttributeValues(Page.__tagHelperExecutionContext);
                Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_31);
                await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                Page.Write(Page.__tagHelperExecutionContext.Output);
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                Page.WriteLiteral("\n                ");
                // The statistics link is marked when ViewData["Page"] is "analytics", so a page
                // must set exactly that value to highlight it.
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78591103", StartWriteStatisticsItem);
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
                Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Controller = (string)__tagHelperAttribute_26.Value;
                Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_26);
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_33.Value;
                Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_33);
                Page.BeginAddHtmlAttributeValues(Page.__tagHelperExecutionContext, "aria-current", 1, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                Page.AddHtmlAttributeValue("", 3848, object.Equals(Page.ViewData["Page"], "analytics") ? "page" : null, 3848, 56, false);
                Page.EndAddHtmlAttributeValues(Page.__tagHelperExecutionContext);
                Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_34);
                await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                Page.Write(Page.__tagHelperExecutionContext.Output);
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                // Plain markup opening the host button, with its icon from the #ui-host symbol;
                // the button's label comes from the span below.
                Page.WriteLiteral("\n                <button type=\"button\" data-host-server class=\"nav-action nav-host\">\n                    <svg class=\"ui-icon\" aria-hidden=\"true\"><use href=\"#ui-host\"/></svg>");
                // The label span gets a LocaleTagHelper and one unbound attribute; its text comes
                // from WriteBecomeHostLabel unless the helper sets the content itself.
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("span", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78594764", WriteBecomeHostLabel);
                Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_35);
                await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                Page.Write(Page.__tagHelperExecutionContext.Output);
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                // Closes the host button and opens the embed button in one literal; its label span
                // follows the same pattern with WriteEmbedWidgetLabel and attribute 36.
                Page.WriteLiteral("\n                </button>\n                <button type=\"button\" data-embed-config class=\"nav-action nav-embed\">\n                    <svg class=\"ui-icon\" aria-hidden=\"true\"><use href=\"#ui-embed\"/></svg>");
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("span", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78596129", WriteEmbedWidgetLabel);
                Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_36);
                await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                Page.Write(Page.__tagHelperExecutionContext.Output);
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                Page.WriteLiteral("\n                </button>\n            ");
            }
            /// <summary>
            /// Renders the partial view named by attribute 40, with the view's whitespace on both
            /// sides.
            /// </summary>
            internal async global::System.Threading.Tasks.Task WriteLanguageOptionsAsync()
            {
                Page.WriteLiteral("\n                    ");
                // A self-closing partial has no body, so its delegate does nothing; having no
                // await is what warning 1998 would report.
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78598645", async() => {
                }
                );
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = Page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
                Page.__tagHelperExecutionContext.Add(Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
                // PartialTagHelper looks up the partial by this Name when it runs.
                Page.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_40.Value;
                Page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_40);
                await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                Page.Write(Page.__tagHelperExecutionContext.Output);
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
                Page.WriteLiteral("\n                ");
            }
            /// <summary>
            /// Writes one button with a LocaleTagHelper and four unbound attributes, labelled by
            /// WriteDismissButtonLabel; unlike the other writers it adds no whitespace of its own
            /// around the element.
            /// </summary>
            internal async global::System.Threading.Tasks.Task WriteDismissButtonAsync()
            {
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("button", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad785117850", WriteDismissButtonLabel);
                Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_66);
                Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_46);
                Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_63);
                Page.__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_64);
                await Page.__tagHelperRunner.RunAsync(Page.__tagHelperExecutionContext);
                if (!Page.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await Page.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                Page.Write(Page.__tagHelperExecutionContext.Output);
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.End();
            }
            #pragma warning restore 1998
        }
    }
}
#pragma warning restore 1591
