namespace ReadExcel.CSharp.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ReadExcel.CSharp.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Icon tplus_icon {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("tplus_icon")));
            }
        }
        
        internal static System.Drawing.Bitmap logo_small {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("logo_small")));
            }
        }
    }
}
