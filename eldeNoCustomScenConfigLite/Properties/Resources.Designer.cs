namespace _eldeNo_CustomScenConfigLite.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("_eldeNo_CustomScenConfigLite.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap arrow { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("arrow"); } }
        
        internal static System.Drawing.Bitmap info { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("info"); } }
        
        internal static System.Drawing.Bitmap info_hover { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("info_hover"); } }
        
        internal static System.Drawing.Bitmap social { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("social"); } }
        
        internal static System.Drawing.Bitmap social_hover { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("social_hover"); } }
        
        internal static System.Drawing.Bitmap website { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("website"); } }
        
        internal static System.Drawing.Bitmap website_hover { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("website_hover"); } }
    }
}
