// Stand-in for WPF's input events and keyboard state (PresentationCore; WPF does not exist under
// Mono). Key and ModifierKeys come from Mono's WindowsBase; modifier keys are read from Windows Forms.
using System;

namespace System.Windows.Input
{
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public delegate void TextCompositionEventHandler(object sender, TextCompositionEventArgs e);

    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);

    public abstract class InputDevice
    {
    }

    public abstract class MouseDevice : InputDevice
    {
    }

    public class TextComposition
    {
        public string Text { get; protected set; }
    }

    public class InputEventArgs : RoutedEventArgs
    {
        public InputEventArgs(InputDevice inputDevice, int timestamp)
        {
            Device = inputDevice;
            Timestamp = timestamp;
        }

        public InputDevice Device { get; }

        public int Timestamp { get; }
    }

    public class KeyEventArgs : InputEventArgs
    {
        public KeyEventArgs(Key key)
            : base(null, Environment.TickCount)
        {
            Key = key;
        }

        public Key Key { get; }
    }

    public class MouseEventArgs : InputEventArgs
    {
        public MouseEventArgs(MouseDevice mouse, int timestamp)
            : base(mouse, timestamp)
        {
        }

        public MouseDevice MouseDevice => (MouseDevice)Device;

        public Point GetPosition(IInputElement relativeTo)
        {
            return new Point();
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs(MouseDevice mouse, int timestamp)
            : base(mouse, timestamp)
        {
        }
    }

    public class MouseWheelEventArgs : MouseEventArgs
    {
        public MouseWheelEventArgs(MouseDevice mouse, int timestamp, int delta)
            : base(mouse, timestamp)
        {
            Delta = delta;
        }

        public int Delta { get; }
    }

    public class TextCompositionEventArgs : InputEventArgs
    {
        public TextCompositionEventArgs(InputDevice inputDevice, TextComposition composition)
            : base(inputDevice, Environment.TickCount)
        {
            TextComposition = composition;
        }

        public TextComposition TextComposition { get; }

        public string Text => TextComposition?.Text ?? string.Empty;
    }

    public interface IInputElement
    {
    }

    /// <summary>Keyboard state: the modifier keys as Windows Forms sees them.</summary>
    public static class Keyboard
    {
        private static ModifierKeys Modifiers
        {
            get
            {
                var keys = System.Windows.Forms.Control.ModifierKeys;
                var result = ModifierKeys.None;
                if ((keys & System.Windows.Forms.Keys.Control) != 0)
                    result |= ModifierKeys.Control;
                if ((keys & System.Windows.Forms.Keys.Shift) != 0)
                    result |= ModifierKeys.Shift;
                if ((keys & System.Windows.Forms.Keys.Alt) != 0)
                    result |= ModifierKeys.Alt;
                return result;
            }
        }

        /// <summary>Whether a modifier key is down; other keys are not tracked.</summary>
        public static bool IsKeyDown(Key key)
        {
            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                    return (Modifiers & ModifierKeys.Control) != 0;
                case Key.LeftShift:
                case Key.RightShift:
                    return (Modifiers & ModifierKeys.Shift) != 0;
                case Key.LeftAlt:
                case Key.RightAlt:
                    return (Modifiers & ModifierKeys.Alt) != 0;
                default:
                    return false;
            }
        }
    }
}

namespace System.Windows.Input
{
    public enum TabletDeviceType
    {
        Stylus,
        Touch,
    }

    public sealed class TabletDevice
    {
        public TabletDeviceType Type { get; internal set; }
    }

    /// <summary>The tablet devices: none are known here.</summary>
    public static class Tablet
    {
        public static System.Collections.Generic.IEnumerable<TabletDevice> TabletDevices { get; } = new TabletDevice[0];
    }
}
