#pragma warning disable 1591
#nullable disable

namespace AspNetCoreGeneratedDocument
{
    internal sealed partial class Views_Shared__Layout
    {
        private sealed partial class LayoutAsyncHost
        {
            /// <summary>
            /// The machine of a Start* method that awaits one writer: resumes at State 0 after an
            /// incomplete await, ends at -2 with the builder's result or exception.
            /// </summary>
            private abstract class SingleAwaitStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
                public LayoutAsyncHost Owner;
                public int State;
                private global::System.Runtime.CompilerServices.TaskAwaiter awaiter;

                protected abstract global::System.Threading.Tasks.Task Await();

                public void MoveNext()
                {
                    try
                    {
                        global::System.Runtime.CompilerServices.TaskAwaiter current;
                        if (State != 0)
                        {
                            current = Await().GetAwaiter();
                            if (!current.IsCompleted)
                            {
                                State = 0;
                                awaiter = current;
                                var self = this;
                                Builder.AwaitUnsafeOnCompleted(ref current, ref self);
                                return;
                            }
                        }
                        else
                        {
                            current = awaiter;
                            awaiter = default;
                            State = -1;
                        }
                        current.GetResult();
                    }
                    catch (global::System.Exception exception)
                    {
                        State = -2;
                        Builder.SetException(exception);
                        return;
                    }
                    State = -2;
                    Builder.SetResult();
                }

                public void SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                }
            }

            private sealed class ExecuteAsyncStateMachine : SingleAwaitStateMachine
            {
                protected override global::System.Threading.Tasks.Task Await() => Owner.WriteSpeedTestLabel();
            }

            private sealed class LayoutRenderStateMachine : SingleAwaitStateMachine
            {
                protected override global::System.Threading.Tasks.Task Await() => Owner.WriteLayoutBody();
            }

            private sealed class NavigationLinksWriter : SingleAwaitStateMachine
            {
                protected override global::System.Threading.Tasks.Task Await() => Owner.WriteNavigationLinksAsync();
            }

            private sealed class PartialWriter : SingleAwaitStateMachine
            {
                protected override global::System.Threading.Tasks.Task Await() => Owner.WritePartialAsync();
            }

            private sealed class CloseButtonWriter : SingleAwaitStateMachine
            {
                protected override global::System.Threading.Tasks.Task Await() => Owner.WriteCloseButtonAsync();
            }

            /// <summary>
            /// The content of a navigation link: its icon and its localized label span. State 0
            /// resumes after the tag-helper run, state 1 after the span's own content.
            /// </summary>
            private abstract class NavigationItemStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
                public LayoutAsyncHost Owner;
                public int State;
                private global::System.Runtime.CompilerServices.TaskAwaiter awaiter;

                protected abstract string Icon { get; }
                protected abstract string UniqueId { get; }
                protected abstract global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute Label { get; }
                protected abstract global::System.Func<global::System.Threading.Tasks.Task> LabelContent();

                public void MoveNext()
                {
                    var page = Owner.Page;
                    try
                    {
                        global::System.Runtime.CompilerServices.TaskAwaiter current;
                        if (State != 1)
                        {
                            if (State != 0)
                            {
                                page.WriteLiteral("\n                    <svg class=\"ui-icon\" aria-hidden=\"true\"><use href=\"#ui-" + Icon + "\"/></svg>\n                    ");
                                page.__tagHelperExecutionContext = page.__tagHelperScopeManager.Begin("span", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, UniqueId, LabelContent());
                                page.__SpeedtestPortal_TagHelpers_LocaleTagHelper = page.CreateTagHelper<global::SpeedtestPortal.TagHelpers.LocaleTagHelper>();
                                page.__tagHelperExecutionContext.Add(page.__SpeedtestPortal_TagHelpers_LocaleTagHelper);
                                page.__tagHelperExecutionContext.AddHtmlAttribute(Label);
                                current = page.__tagHelperRunner.RunAsync(page.__tagHelperExecutionContext).GetAwaiter();
                                if (!current.IsCompleted)
                                {
                                    Suspend(0, ref current);
                                    return;
                                }
                            }
                            else
                            {
                                current = Resume();
                            }
                            current.GetResult();
                            if (!page.__tagHelperExecutionContext.Output.IsContentModified)
                            {
                                current = page.__tagHelperExecutionContext.SetOutputContentAsync().GetAwaiter();
                                if (!current.IsCompleted)
                                {
                                    Suspend(1, ref current);
                                    return;
                                }
                                current.GetResult();
                            }
                        }
                        else
                        {
                            Resume().GetResult();
                        }
                        page.Write(page.__tagHelperExecutionContext.Output);
                        page.__tagHelperExecutionContext = page.__tagHelperScopeManager.End();
                        page.WriteLiteral("\n                ");
                    }
                    catch (global::System.Exception exception)
                    {
                        State = -2;
                        Builder.SetException(exception);
                        return;
                    }
                    State = -2;
                    Builder.SetResult();
                }

                private void Suspend(int state, ref global::System.Runtime.CompilerServices.TaskAwaiter current)
                {
                    State = state;
                    awaiter = current;
                    var self = this;
                    Builder.AwaitUnsafeOnCompleted(ref current, ref self);
                }

                private global::System.Runtime.CompilerServices.TaskAwaiter Resume()
                {
                    var current = awaiter;
                    awaiter = default;
                    State = -1;
                    return current;
                }

                public void SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                }
            }

            private sealed class SectionNStateMachine : NavigationItemStateMachine
            {
                protected override string Icon => "speed";
                protected override string UniqueId => "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78584529";
                protected override global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute Label => __tagHelperAttribute_25;
                protected override global::System.Func<global::System.Threading.Tasks.Task> LabelContent() =>
                    Owner.SectionWriter1 ??= new global::System.Func<global::System.Threading.Tasks.Task>(Owner.StartWriteSpeedTestLabel);
            }

            private sealed class HistoryIconItem : NavigationItemStateMachine
            {
                protected override string Icon => "history";
                protected override string UniqueId => "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78588021";
                protected override global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute Label => __tagHelperAttribute_29;
                protected override global::System.Func<global::System.Threading.Tasks.Task> LabelContent() =>
                    Owner.SectionWriter3 ??= new global::System.Func<global::System.Threading.Tasks.Task>(Owner.WriteHistoryLabel);
            }

            private sealed class ChartIconItem : NavigationItemStateMachine
            {
                protected override string Icon => "chart";
                protected override string UniqueId => "5b8ac5afa8a0c9723ad1153720514c417f3b6629af1745bb137e7c4d1b7ad78591516";
                protected override global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute Label => __tagHelperAttribute_32;
                protected override global::System.Func<global::System.Threading.Tasks.Task> LabelContent() =>
                    Owner.SectionWriter5 ??= new global::System.Func<global::System.Threading.Tasks.Task>(Owner.WriteStatisticsLabel);
            }
        }
    }
}
#pragma warning restore 1591
