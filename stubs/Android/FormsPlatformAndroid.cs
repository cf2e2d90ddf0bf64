// Stand-in (stubs/Android) of the Xamarin.Forms.Platform.Android members that DalneRia.Droid
// calls: Forms.Init, ExportRenderer, the activity base class and the view renderer base class. They hand over to
// the headless platform (Headless/HeadlessPlatform.cs).
using System;
using System.ComponentModel;
using DalneRia.Stubs;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>Makes Forms usable headless; must run on the device's loop thread.</summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle) =>
            HeadlessPlatform.Init(activity);
    }

    /// <summary>[assembly: ExportRenderer(typeof(view), typeof(renderer))]: the renderer the head makes for a view type.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>Layout ids of the tab bar and toolbar; nothing is inflated here.</summary>
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected void LoadApplication(Application application) => HeadlessPlatform.Current.Load(application);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>What the platform knows of a renderer, whatever its view type.</summary>
    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(global::Android.Content.Context context) => Context = context;

        protected global::Android.Content.Context Context { get; }
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        global::Android.Views.View IVisualElementRenderer.View => Control;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected void SetNativeControl(TNativeView control) => Control = control;

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Element != null) Element.PropertyChanged -= OnElementPropertyChanged;
        }
    }
}
