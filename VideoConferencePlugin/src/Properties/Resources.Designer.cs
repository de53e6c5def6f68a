namespace VideoConferencePlugin.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the images in Resources.resx.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("VideoConferencePlugin.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap Configuration {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Configuration", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Add {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Add", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Update {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Update", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap About {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("About", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Configuration16 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Configuration16", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap ajax_loader {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ajax_loader", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap ajloader {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ajloader", resourceCulture)));
            }
        }
    }
}
