/*
 * Writes the shared layout's fixed fragments to the response: the menu labels, the sun and moon
 * theme icons, a footer, and the install-app prompt with its close buttons and home-screen hints.
 * Each Write method sends one literal through Page.WriteLiteral and never awaits, so its Task is
 * already complete when it returns. Each Start method builds the named async state machine by
 * hand, points it at this host through Owner, and runs it. It returns the builder's Task for the
 * caller to await.
 */
#nullable disable
namespace AspNetCoreGeneratedDocument {
    internal sealed partial class Views_Shared__Layout {
        private sealed partial class LayoutAsyncHost {
            /// <summary>
            /// Every Write method writes through this page, so it must be set before any of them
            /// runs.
            /// </summary>
            public Views_Shared__Layout Page;
            public bool embed;
            public string dictionaryUrl;

            /// <summary>
            /// The attribute ties the method to its state machine type, so debuggers and stack
            /// traces show this method instead of MoveNext.
            /// </summary>
            [global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(SpeedTestLabelWriter))]
            internal global::System.Threading.Tasks.Task StartWriteSpeedTestLabel() {
                var stateMachine = new SpeedTestLabelWriter();
                stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
                // Owner is the machine's only route back to Page and the other fields. It is set
                // before Start because Start runs the first step at once, on the caller's thread,
                // up to the first await that does not complete.
                stateMachine.Owner = this;
                // In the C# async pattern -1 means not yet suspended; MoveNext reads State to
                // choose where to resume, so another start value would enter the body midway.
                stateMachine.State = -1;
                stateMachine.Builder.Start<SpeedTestLabelWriter>(ref stateMachine);
                // This Task completes, or faults with the body's exception, when the machine
                // finishes; if the body never suspends, it is already complete here.
                return stateMachine.Builder.Task;
            }

            /// <summary>
            /// Same start sequence as above, for the machine that renders the layout body.
            /// </summary>
            [global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(LayoutRenderStateMachine))]
            internal global::System.Threading.Tasks.Task StartWriteLayoutBody() {
                var stateMachine = new LayoutRenderStateMachine();
                stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
                stateMachine.Owner = this;
                stateMachine.State = -1;
                stateMachine.Builder.Start<LayoutRenderStateMachine>(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            /// <summary>
            /// Same start sequence, for the navigation links.
            /// </summary>
            [global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(NavigationLinksWriter))]
            internal global::System.Threading.Tasks.Task StartWriteNavigationLinks() {
                var stateMachine = new NavigationLinksWriter();
                stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
                stateMachine.Owner = this;
                stateMachine.State = -1;
                stateMachine.Builder.Start<NavigationLinksWriter>(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            /// <summary>
            /// Same start sequence, for the speed-test menu item.
            /// </summary>
            [global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(SpeedTestIconItem))]
            internal global::System.Threading.Tasks.Task StartWriteSpeedTestItem() {
                var stateMachine = new SpeedTestIconItem();
                stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
                stateMachine.Owner = this;
                stateMachine.State = -1;
                stateMachine.Builder.Start<SpeedTestIconItem>(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            /// <summary>
            /// Writes the speed-test label ("Đo tốc độ"); the text goes out before the completed
            /// Task is returned.
            /// </summary>
            internal async global::System.Threading.Tasks.Task WriteSpeedTestLabel() {
Page.WriteLiteral("Đo tốc độ");
            }

            /// <summary>
            /// Same start sequence, for the history menu item; its label comes from
            /// WriteHistoryLabel.
            /// </summary>
            [global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(HistoryIconItem))]
            internal global::System.Threading.Tasks.Task StartWriteHistoryItem() {
                var stateMachine = new HistoryIconItem();
                stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
                stateMachine.Owner = this;
                stateMachine.State = -1;
                stateMachine.Builder.Start<HistoryIconItem>(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            internal async global::System.Threading.Tasks.Task WriteHistoryLabel() {
Page.WriteLiteral("Lịch sử");
            }

            /// <summary>
            /// Same start sequence, for the statistics menu item.
            /// </summary>
            [global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ChartIconItem))]
            internal global::System.Threading.Tasks.Task StartWriteStatisticsItem() {
                var stateMachine = new ChartIconItem();
                stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
                stateMachine.Owner = this;
                stateMachine.State = -1;
                stateMachine.Builder.Start<ChartIconItem>(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            internal async global::System.Threading.Tasks.Task WriteStatisticsLabel() {
Page.WriteLiteral("Thống kê");
            }

            internal async global::System.Threading.Tasks.Task WriteBecomeHostLabel() {
Page.WriteLiteral("Trở thành Host đo");
            }

            internal async global::System.Threading.Tasks.Task WriteEmbedWidgetLabel() {
Page.WriteLiteral("Nhúng Widget");
            }

            /// <summary>
            /// Same start sequence, for the language choices.
            /// </summary>
            [global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(LanguageOptionsWriter))]
            internal global::System.Threading.Tasks.Task StartWriteLanguageOptions() {
                var stateMachine = new LanguageOptionsWriter();
                stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
                stateMachine.Owner = this;
                stateMachine.State = -1;
                stateMachine.Builder.Start<LanguageOptionsWriter>(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            internal async global::System.Threading.Tasks.Task WriteThemeToggleIcons() {

// Both icons are written every time, and aria-hidden keeps screen readers from reading them. The
// newlines and spaces inside the literal reach the response unchanged.
Page.WriteLiteral("\n                    <svg class=\"sun\" viewBox=\"0 0 24 24\" aria-hidden=\"true\"><circle cx=\"12\" cy=\"12\" r=\"4\"/><path d=\"M12 2v2m0 16v2M2 12h2m16 0h2M5 5l1.5 1.5m11 11L19 19M5 19l1.5-1.5m11-11L19 5\"/></svg>\n                    <svg class=\"moon\" viewBox=\"0 0 24 24\" aria-hidden=\"true\"><path d=\"M20.5 15.5A9 9 0 0 1 8.5 3.5a9 9 0 1 0 12 12Z\"/></svg>\n                ");
            }

            internal async global::System.Threading.Tasks.Task WritePoweredByFooter() {
Page.WriteLiteral("Powered by NetMeter.example");
            }

            internal async global::System.Threading.Tasks.Task WriteInstallAppLink() {
// WriteInstallAppTitle writes this same text, so a change to one string should be made in both.
Page.WriteLiteral("Cài ứng dụng NetMeter.example");
            }

            internal async global::System.Threading.Tasks.Task WriteCloseButton() {
// The multiplication sign serves as the close glyph; WriteDismissButtonLabel writes the same
// character.
Page.WriteLiteral("×");
            }

            internal async global::System.Threading.Tasks.Task WriteInstallAppTitle() {
Page.WriteLiteral("Cài ứng dụng NetMeter.example");
            }

            /// <summary>
            /// Same start sequence, for the dismiss button, whose glyph comes from
            /// WriteDismissButtonLabel.
            /// </summary>
            [global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(DismissButtonWriter))]
            internal global::System.Threading.Tasks.Task StartWriteDismissButton() {
                var stateMachine = new DismissButtonWriter();
                stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
                stateMachine.Owner = this;
                stateMachine.State = -1;
                stateMachine.Builder.Start<DismissButtonWriter>(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            internal async global::System.Threading.Tasks.Task WriteDismissButtonLabel() {
Page.WriteLiteral("×");
            }

            internal async global::System.Threading.Tasks.Task WriteSafariShareHint() {
// First of the two install steps shown on Safari: tap the Share button; WriteAddToHomeHint writes
// the second.
Page.WriteLiteral("Bấm nút Chia sẻ trên thanh công cụ Safari.");
            }

            internal async global::System.Threading.Tasks.Task WriteAddToHomeHint() {
Page.WriteLiteral("Chọn Thêm vào Màn hình chính.");
            }
        }
    }
}
