// Stand-in for WPF's UIElement, Visual and routed events (PresentationCore; WPF does not exist
// under Mono): elements keep handlers and raise routed events on themselves; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Media
{
    /// <summary>Base of everything that would be drawn.</summary>
    public abstract class Visual : DependencyObject
    {
    }
}

namespace System.Windows
{
    public enum RoutingStrategy
    {
        Tunnel,
        Bubble,
        Direct,
    }

    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft,
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    /// <summary>An event raised on elements by identity.</summary>
    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType)
        {
            Name = name;
            RoutingStrategy = routingStrategy;
            HandlerType = handlerType;
            OwnerType = ownerType;
        }

        public string Name { get; }

        public RoutingStrategy RoutingStrategy { get; }

        public Type HandlerType { get; }

        public Type OwnerType { get; }
    }

    public static class EventManager
    {
        public static RoutedEvent RegisterRoutedEvent(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType)
        {
            return new RoutedEvent(name, routingStrategy, handlerType, ownerType);
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs()
        {
        }

        public RoutedEventArgs(RoutedEvent routedEvent)
        {
            RoutedEvent = routedEvent;
        }

        public RoutedEvent RoutedEvent { get; set; }

        public bool Handled { get; set; }

        public object Source { get; set; }
    }

    /// <summary>An element: routed event handlers, focus and visibility state.</summary>
    public class UIElement : Visual, IInputElement
    {
        public static readonly RoutedEvent PreviewMouseRightButtonDownEvent = EventManager.RegisterRoutedEvent("PreviewMouseRightButtonDown", RoutingStrategy.Tunnel, typeof(MouseButtonEventHandler), typeof(UIElement));
        public static readonly RoutedEvent MouseLeftButtonUpEvent = EventManager.RegisterRoutedEvent("MouseLeftButtonUp", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(UIElement));
        public static readonly RoutedEvent MouseMoveEvent = EventManager.RegisterRoutedEvent("MouseMove", RoutingStrategy.Bubble, typeof(MouseEventHandler), typeof(UIElement));
        public static readonly RoutedEvent MouseLeaveEvent = EventManager.RegisterRoutedEvent("MouseLeave", RoutingStrategy.Direct, typeof(MouseEventHandler), typeof(UIElement));
        public static readonly RoutedEvent KeyDownEvent = EventManager.RegisterRoutedEvent("KeyDown", RoutingStrategy.Bubble, typeof(KeyEventHandler), typeof(UIElement));
        public static readonly RoutedEvent PreviewKeyDownEvent = EventManager.RegisterRoutedEvent("PreviewKeyDown", RoutingStrategy.Tunnel, typeof(KeyEventHandler), typeof(UIElement));
        public static readonly RoutedEvent PreviewTextInputEvent = EventManager.RegisterRoutedEvent("PreviewTextInput", RoutingStrategy.Tunnel, typeof(TextCompositionEventHandler), typeof(UIElement));
        public static readonly RoutedEvent TextInputEvent = EventManager.RegisterRoutedEvent("TextInput", RoutingStrategy.Bubble, typeof(TextCompositionEventHandler), typeof(UIElement));
        public static readonly RoutedEvent PreviewMouseWheelEvent = EventManager.RegisterRoutedEvent("PreviewMouseWheel", RoutingStrategy.Tunnel, typeof(MouseWheelEventHandler), typeof(UIElement));
        public static readonly RoutedEvent MouseWheelEvent = EventManager.RegisterRoutedEvent("MouseWheel", RoutingStrategy.Bubble, typeof(MouseWheelEventHandler), typeof(UIElement));
        public static readonly RoutedEvent LostFocusEvent = EventManager.RegisterRoutedEvent("LostFocus", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UIElement));

        private readonly Dictionary<RoutedEvent, List<Delegate>> _handlers = new Dictionary<RoutedEvent, List<Delegate>>();

        public void AddHandler(RoutedEvent routedEvent, Delegate handler)
        {
            if (!_handlers.TryGetValue(routedEvent, out var list))
                _handlers[routedEvent] = list = new List<Delegate>();
            list.Add(handler);
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            if (_handlers.TryGetValue(routedEvent, out var list))
                list.Remove(handler);
        }

        /// <summary>Calls this element's handlers of the event until one marks it handled.</summary>
        public void RaiseEvent(RoutedEventArgs e)
        {
            if (e.Source == null)
                e.Source = this;
            if (e.RoutedEvent == null || !_handlers.TryGetValue(e.RoutedEvent, out var list))
                return;
            foreach (var handler in list.ToArray())
            {
                if (e.Handled)
                    break;
                handler.DynamicInvoke(this, e);
            }
        }

        public event KeyEventHandler KeyDown
        {
            add { AddHandler(KeyDownEvent, value); }
            remove { RemoveHandler(KeyDownEvent, value); }
        }

        public event KeyEventHandler PreviewKeyDown
        {
            add { AddHandler(PreviewKeyDownEvent, value); }
            remove { RemoveHandler(PreviewKeyDownEvent, value); }
        }

        public event MouseButtonEventHandler PreviewMouseRightButtonDown
        {
            add { AddHandler(PreviewMouseRightButtonDownEvent, value); }
            remove { RemoveHandler(PreviewMouseRightButtonDownEvent, value); }
        }

        public event MouseButtonEventHandler MouseLeftButtonUp
        {
            add { AddHandler(MouseLeftButtonUpEvent, value); }
            remove { RemoveHandler(MouseLeftButtonUpEvent, value); }
        }

        public event MouseEventHandler MouseMove
        {
            add { AddHandler(MouseMoveEvent, value); }
            remove { RemoveHandler(MouseMoveEvent, value); }
        }

        public event MouseEventHandler MouseLeave
        {
            add { AddHandler(MouseLeaveEvent, value); }
            remove { RemoveHandler(MouseLeaveEvent, value); }
        }

        public event MouseWheelEventHandler MouseWheel
        {
            add { AddHandler(MouseWheelEvent, value); }
            remove { RemoveHandler(MouseWheelEvent, value); }
        }

        public event TextCompositionEventHandler PreviewTextInput
        {
            add { AddHandler(PreviewTextInputEvent, value); }
            remove { RemoveHandler(PreviewTextInputEvent, value); }
        }

        public event RoutedEventHandler LostFocus
        {
            add { AddHandler(LostFocusEvent, value); }
            remove { RemoveHandler(LostFocusEvent, value); }
        }

        /// <summary>The laid-out size; nothing is laid out here.</summary>
        public Size RenderSize { get; set; }

        /// <summary>A point of the element on the screen; the element sits at the screen's origin.</summary>
        public Point PointToScreen(Point point)
        {
            return point;
        }

        public bool IsKeyboardFocused { get; private set; }

        public bool IsKeyboardFocusWithin => IsKeyboardFocused;

        public bool IsMouseOver { get; private set; }

        public bool Focus()
        {
            IsKeyboardFocused = true;
            return true;
        }

        public void InvalidateVisual()
        {
        }

        protected virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        protected virtual void OnRender(DrawingContext drawingContext)
        {
        }

        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
        }
    }

    /// <summary>The clipboard, handed on to the Windows Forms clipboard.</summary>
    public static class Clipboard
    {
        public static void SetText(string text)
        {
            System.Windows.Forms.Clipboard.SetText(text);
        }

        public static bool ContainsText()
        {
            return System.Windows.Forms.Clipboard.ContainsText();
        }

        public static string GetText()
        {
            return System.Windows.Forms.Clipboard.GetText();
        }

        public static IDataObject GetDataObject()
        {
            return new DataObject(System.Windows.Forms.Clipboard.GetDataObject());
        }
    }

    public interface IDataObject
    {
        bool GetDataPresent(string format);

        object GetData(string format, bool autoConvert);
    }

    /// <summary>Clipboard data, handed on to a Windows Forms data object.</summary>
    public sealed class DataObject : IDataObject
    {
        private readonly System.Windows.Forms.IDataObject _data;

        internal DataObject(System.Windows.Forms.IDataObject data)
        {
            _data = data;
        }

        public bool GetDataPresent(string format)
        {
            return _data != null && _data.GetDataPresent(format);
        }

        public object GetData(string format, bool autoConvert)
        {
            return _data?.GetData(format, autoConvert);
        }
    }

    public static class DataFormats
    {
        public const string Bitmap = "Bitmap";

        public const string EnhancedMetafile = "EnhancedMetafile";
    }
}
