// Stand-in for the native share plug-in: there is no phone here, so sharing prints the shared text.
using System;

namespace VoxelBusters.NativePlugins
{
    public class ShareSheet
    {
        public string Text;
    }

    public class NativeUI
    {
        // Where the share popover points on a tablet; there is no screen here, so nothing to point at.
        public void SetPopoverPointAtLastTouchPosition() { }
    }

    public class NativeSharing
    {
        public void ShowView(ShareSheet sheet, Action onClosed)
        {
            Console.WriteLine("Shared: " + sheet.Text);
            onClosed?.Invoke();
        }
    }

    public static class NPBinding
    {
        public static readonly NativeUI UI = new NativeUI();
        public static readonly NativeSharing Sharing = new NativeSharing();
    }
}
