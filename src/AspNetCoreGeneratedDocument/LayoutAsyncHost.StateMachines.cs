/*
 * Each writer method is run as a Task through a hand-written IAsyncStateMachine. The abstract
 * SingleAwaitStateMachine holds the AsyncTaskMethodBuilder, the LayoutAsyncHost Owner and the
 * state, and each sealed subclass only picks which Owner method to await. WriteNavigationItemAsync
 * writes one link's icon and label span, and the three icon items fix its icon, element id, label
 * attribute and label writer. The machines use the same shared Page execution context as the
 * writers they await.
 */
#pragma warning disable 1591
#nullable disable

namespace AspNetCoreGeneratedDocument
{
    using global::System.Runtime.CompilerServices;
    using global::System.Threading.Tasks;

    internal sealed partial class Views_Shared__Layout
    {
        private sealed partial class LayoutAsyncHost
        {
            /// <summary>
            /// The machine of a Start* method that awaits one writer: resumes at State 0 after an
            /// incomplete await, ends at -2 with the builder's result or exception.
            /// </summary>
            private abstract class SingleAwaitStateMachine : IAsyncStateMachine
            {
                public AsyncTaskMethodBuilder Builder;
                public LayoutAsyncHost Owner;
                /// <summary>
                /// Must be set to a value other than 0, such as -1, before the first MoveNext: 0
                /// means resuming, and a fresh machine left at 0 would read the empty stored
                /// awaiter instead of calling Await.
                /// </summary>
                public int State;
                private TaskAwaiter awaiter;

                /// <summary>
                /// Starts the awaited writer; it is called only on the first MoveNext.
                /// </summary>
                protected abstract Task Await();

                public void MoveNext()
                {
                    try
                    {
                        TaskAwaiter current;
                        if (State != 0)
                        {
                            current = Await().GetAwaiter();
                            if (!current.IsCompleted)
                            {
                                // The resume point and the awaiter are stored before the
                                // continuation is registered, because the continuation may run
                                // MoveNext on another thread before AwaitUnsafeOnCompleted
                                // returns.
                                State = 0;
                                awaiter = current;
                                // this cannot be passed by ref, so a local copy of the reference
                                // is handed to the builder.
                                var self = this;
                                Builder.AwaitUnsafeOnCompleted(ref current, ref self);
                                return;
                            }
                        }
                        else
                        {
                            current = awaiter;
                            // Clearing the field drops the finished awaiter so that the machine
                            // keeps no reference to its task.
                            awaiter = default;
                            State = -1;
                        }
                        // Rethrows the writer's exception, if any, into the catch so that the
                        // builder's Task faults; a writer that completed synchronously comes
                        // straight here from Await without ever setting State to 0.
                        current.GetResult();
                    }
                    catch (System.Exception exception)
                    {
                        State = -2;
                        Builder.SetException(exception);
                        return;
                    }
                    State = -2;
                    Builder.SetResult();
                }

                /// <summary>
                /// Left empty: the machine is a class, so the builder already refers to this one
                /// instance and has nothing to store.
                /// </summary>
                public void SetStateMachine(IAsyncStateMachine stateMachine)
                {
                }
            }

            private sealed class SpeedTestLabelWriter : SingleAwaitStateMachine
            {
                protected override Task Await() => Owner.WriteSpeedTestLabel();
            }

            private sealed class LayoutRenderStateMachine : SingleAwaitStateMachine
            {
                protected override Task Await() => Owner.WriteLayoutBody();
            }

            private sealed class NavigationLinksWriter : SingleAwaitStateMachine
            {
                protected override Task Await() => Owner.WriteNavigationLinksAsync();
            }

            private sealed class LanguageOptionsWriter : SingleAwaitStateMachine
            {
                protected override Task Await() => Owner.WriteLanguageOptionsAsync();
            }

            private sealed class DismissButtonWriter : SingleAwaitStateMachine
            {
                protected override Task Await() => Owner.WriteDismissButtonAsync();
            }

            /// <summary>
            /// The content of a navigation link: its icon and its localized label span, whose own
            /// content is the label's writer.
            /// </summary>
            private async Task WriteNavigationItemAsync(string icon, string uniqueId, global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute label, global::System.Func<Task> content)
            {
                // The icon picks the sprite symbol; for example, "history" gives <use
                // href="#ui-history"/>.
                Page.WriteLiteral("\n                    <svg class=\"ui-icon\" aria-hidden=\"true\"><use href=\"#ui-" + icon + "\"/></svg>\n                    ");
                Page.__tagHelperExecutionContext = Page.__tagHelperScopeManager.Begin("span", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, uniqueId, content);
                Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = Page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                Page.__tagHelperExecutionContext.Add(Page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                Page.__tagHelperExecutionContext.AddHtmlAttribute(label);
                await Page.WriteTagHelperOutputAsync();
                Page.WriteLiteral("\n                ");
            }

            private sealed class SpeedTestIconItem : SingleAwaitStateMachine
            {
                /// <summary>
                /// Binds the speed-test link's icon, span id, label attribute 25 and
                /// StartWriteSpeedTestLabel as the span's content.
                /// </summary>
                protected override Task Await() => Owner.WriteNavigationItemAsync("speed", "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78584529", __tagHelperAttribute_25,
                    Owner.StartWriteSpeedTestLabel);
            }

            private sealed class HistoryIconItem : SingleAwaitStateMachine
            {
                protected override Task Await() => Owner.WriteNavigationItemAsync("history", "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78588021", __tagHelperAttribute_29,
                    Owner.WriteHistoryLabel);
            }

            private sealed class ChartIconItem : SingleAwaitStateMachine
            {
                protected override Task Await() => Owner.WriteNavigationItemAsync("chart", "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78591516", __tagHelperAttribute_32,
                    Owner.WriteStatisticsLabel);
            }
        }
    }
}
