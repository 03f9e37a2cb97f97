/*
 * Forces the current WPF dispatcher to process its pending work before returning, by running a
 * nested message loop until a low-priority callback ends it.
 */
using System.Windows;
using System.Windows.Threading;

namespace ValvaVan
{
    internal class DoEventsHelper
    {
        static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        public static void DoEvents() {
            DispatcherFrame frame = new DispatcherFrame();
            // Background priority sits below input and render, so ExitFrame runs only after those
            // queued operations are handled; it then clears Continue and PushFrame returns.
            DispatcherOperation cancelOp = Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Background,
                exitFrameCallback,
                frame);
            Dispatcher.PushFrame(frame);
            // If the frame ended by some other route, the queued callback is aborted so it cannot
            // stop a later frame.
            if (cancelOp.Status != DispatcherOperationStatus.Completed) {
                cancelOp.Abort();
            }
        }

        private static object ExitFrame(object state) {
            (state as DispatcherFrame).Continue = false;
            return null;
        }
    }
}
