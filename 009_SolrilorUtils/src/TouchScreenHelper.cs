/*
 * Reports whether WPF lists any tablet device of type Touch, scanning Tablet.TabletDevices afresh
 * on every read and stopping at the first match.
 */
using System;
using System.Windows.Input;

namespace Solrilor.Utils
{
    public class TouchScreenHelper
    {
        public static bool HasTouchInput
        {
            get
            {
                foreach (var item in Tablet.TabletDevices)
                {
                    if (item.Type == TabletDeviceType.Touch)
                        return true;
                }
                return false;
            }
        }
    }
}
