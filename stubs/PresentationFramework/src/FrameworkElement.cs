// Stand-in for WPF's FrameworkElement, Control, Window and the controls the formula editor uses
// (PresentationFramework; WPF does not exist under Mono): they keep their state; nothing is shown.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty FlowDirectionProperty = DependencyProperty.Register("FlowDirection", typeof(FlowDirection), typeof(FrameworkElement), new PropertyMetadata(FlowDirection.LeftToRight));

        public FlowDirection FlowDirection
        {
            get { return (FlowDirection)GetValue(FlowDirectionProperty); }
            set { SetValue(FlowDirectionProperty, value); }
        }

        public double Width { get; set; } = double.NaN;

        public double Height { get; set; } = double.NaN;

        public double ActualWidth => double.IsNaN(Width) ? 0 : Width;

        public double ActualHeight => double.IsNaN(Height) ? 0 : Height;

        public double MinWidth { get; set; }

        public double MaxHeight { get; set; } = double.PositiveInfinity;

        public Thickness Margin { get; set; }

        /// <summary>Copies the bound source property's value to dp (once; later changes are not followed).</summary>
        public void SetBinding(DependencyProperty dp, System.Windows.Data.Binding binding)
        {
            var source = (DependencyObject)binding.Source;
            for (var type = source.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(binding.Path.Path + "Property", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                if (field != null)
                {
                    SetValue(dp, source.GetValue((DependencyProperty)field.GetValue(null)));
                    return;
                }
            }
        }

        public double MinHeight { get; set; }

        public object ToolTip { get; set; }

        protected virtual Size MeasureOverride(Size availableSize)
        {
            return new Size();
        }

        public object Tag { get; set; }

        public string Name { get; set; }
    }

    public struct Thickness
    {
        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }
    }

    public enum SizeToContent
    {
        Manual,
        Width,
        Height,
        WidthAndHeight,
    }

    public enum WindowStartupLocation
    {
        Manual,
        CenterScreen,
        CenterOwner,
    }

    public enum WindowStyle
    {
        None,
        SingleBorderWindow,
        ThreeDBorderWindow,
        ToolWindow,
    }

    public class FrameworkPropertyMetadata : PropertyMetadata
    {
        public FrameworkPropertyMetadata(object defaultValue)
            : base(defaultValue)
        {
        }

        public FrameworkPropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
            : base(defaultValue, propertyChangedCallback)
        {
        }
    }

    /// <summary>A top-level window; Show and Close only change its state and raise Closed.</summary>
    public class Window : System.Windows.Controls.ContentControl
    {
        public static readonly DependencyProperty WindowStyleProperty = DependencyProperty.Register("WindowStyle", typeof(WindowStyle), typeof(Window), new FrameworkPropertyMetadata(WindowStyle.SingleBorderWindow));
        public static readonly DependencyProperty ShowActivatedProperty = DependencyProperty.Register("ShowActivated", typeof(bool), typeof(Window), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ShowInTaskbarProperty = DependencyProperty.Register("ShowInTaskbar", typeof(bool), typeof(Window), new FrameworkPropertyMetadata(true));

        public bool Topmost { get; set; }

        public double Left { get; set; }

        public double Top { get; set; }

        public SizeToContent SizeToContent { get; set; }

        public WindowStartupLocation WindowStartupLocation { get; set; }

        public bool IsActive => false;

        public void Hide()
        {
            IsVisible = false;
        }

        public bool IsVisible { get; private set; }

        public event EventHandler Closed;

        public void Show()
        {
            IsVisible = true;
        }

        public void Close()
        {
            if (!IsVisible)
                return;
            IsVisible = false;
            OnClosed(EventArgs.Empty);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            Closed?.Invoke(this, e);
        }
    }
}

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), new PropertyMetadata(null));

        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty FontFamilyProperty = TextBlock.FontFamilyProperty.AddOwner(typeof(Control));

        public static readonly DependencyProperty FontSizeProperty = TextBlock.FontSizeProperty.AddOwner(typeof(Control));

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextBlock), new PropertyMetadata(new FontFamily("Segoe UI")));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(12.0));
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(TextBlock), new PropertyMetadata(new FontStyle()));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TextBlock), new PropertyMetadata(new FontWeight()));
        public static readonly DependencyProperty FontStretchProperty = DependencyProperty.Register("FontStretch", typeof(FontStretch), typeof(TextBlock), new PropertyMetadata(new FontStretch()));

        /// <summary>The text of the inlines.</summary>
        public string Text => Inlines.ToString();

        public System.Windows.Documents.InlineCollection Inlines { get; } = new System.Windows.Documents.InlineCollection();
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ItemsControl : Control
    {
        public List<object> Items { get; } = new List<object>();

        public bool HasItems => Items.Count > 0;
    }

    public class ListBox : ItemsControl
    {
        public object SelectedItem { get; set; }
    }

    public abstract class Panel : FrameworkElement
    {
        public System.Collections.ObjectModel.Collection<UIElement> Children { get; } = new System.Collections.ObjectModel.Collection<UIElement>();
    }

    public class Grid : Panel
    {
    }

    /// <summary>A browser that keeps the page it was given; it shows nothing and follows no link.</summary>
    public class WebBrowser : FrameworkElement
    {
        public string DocumentText { get; private set; }

        public event System.Windows.Navigation.LoadCompletedEventHandler LoadCompleted;

        public event System.Windows.Navigation.NavigatingCancelEventHandler Navigating;

        public void NavigateToStream(System.IO.Stream source)
        {
            using (var reader = new System.IO.StreamReader(source))
                DocumentText = reader.ReadToEnd();
            LoadCompleted?.Invoke(this, new System.Windows.Navigation.NavigationEventArgs());
        }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class ToolTip : ContentControl
    {
        public bool IsOpen { get; set; }

        public UIElement PlacementTarget { get; set; }

        public System.Windows.Controls.Primitives.PlacementMode Placement { get; set; }

        public Rect PlacementRectangle { get; set; }

        public double HorizontalOffset { get; set; }

        public double VerticalOffset { get; set; }
    }
}

namespace System.Windows.Navigation
{
    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);

    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigatingCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        public Uri Uri { get; set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public enum PlacementMode
    {
        Absolute,
        Relative,
        Bottom,
        Center,
        Right,
        AbsolutePoint,
        RelativePoint,
        Mouse,
        MousePoint,
        Left,
        Top,
        Custom,
    }
}

namespace System.Windows.Data
{
    /// <summary>A binding to a property of a source object.</summary>
    public class Binding
    {
        public Binding(string path)
        {
            Path = new PropertyPath(path);
        }

        public object Source { get; set; }

        public PropertyPath Path { get; set; }
    }
}

namespace System.Windows
{
    public sealed class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
    }
}
