// Stand-in (stubs/Android) of the Android and Java members that DalneRia.Droid calls:
// activities, contexts, bundles and the attributes on its classes. No Android runs here.
using System;

namespace Java.Lang
{
    /// <summary>Root of the Java-side classes; plain .NET object here.</summary>
    public class Object : IDisposable
    {
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Java.Interop
{
    /// <summary>Names the method under which script calls a bridge object.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) => Name = name;
        public string Name { get; }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>The generated resource ids are already final here.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    /// <summary>Saved instance state; the stand-in device never restores one.</summary>
    public class Bundle : Java.Lang.Object { }
}

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object { }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        /// <summary>The device calls this once when it starts the activity.</summary>
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
    }

    /// <summary>Manifest data of an activity; only read by the Android build.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }
}

namespace Android.Views
{
    /// <summary>A native view; the renderers' controls derive from it.</summary>
    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) => Context = context;
        public Android.Content.Context Context { get; }
    }
}
