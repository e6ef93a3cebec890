namespace PELTELOR.ElreVia.GitIntegrationWin.Views.Branch {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class BranchStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal BranchStrings() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PELTELOR.ElreVia.GitIntegrationWin.Views.Branch.BranchStrings", typeof(BranchStrings).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Branches.
        /// </summary>
        internal static string UI_BranchView_Caption {
            get {
                return ResourceManager.GetString("UI_BranchView_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Canonical Name.
        /// </summary>
        internal static string UI_BranchView_Column_CanonicalName {
            get {
                return ResourceManager.GetString("UI_BranchView_Column_CanonicalName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current.
        /// </summary>
        internal static string UI_BranchView_Column_Current {
            get {
                return ResourceManager.GetString("UI_BranchView_Column_Current", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string UI_BranchView_Column_FriendlyName {
            get {
                return ResourceManager.GetString("UI_BranchView_Column_FriendlyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remote.
        /// </summary>
        internal static string UI_BranchView_Column_Remote {
            get {
                return ResourceManager.GetString("UI_BranchView_Column_Remote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remote Name.
        /// </summary>
        internal static string UI_BranchView_Column_RemoteName {
            get {
                return ResourceManager.GetString("UI_BranchView_Column_RemoteName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tracked Canonical Name.
        /// </summary>
        internal static string UI_BranchView_Column_TrackedCanonicalName {
            get {
                return ResourceManager.GetString("UI_BranchView_Column_TrackedCanonicalName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tracked Branch.
        /// </summary>
        internal static string UI_BranchView_Column_TrackedFriendlyName {
            get {
                return ResourceManager.GetString("UI_BranchView_Column_TrackedFriendlyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tracking.
        /// </summary>
        internal static string UI_BranchView_Column_Tracking {
            get {
                return ResourceManager.GetString("UI_BranchView_Column_Tracking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upstream.
        /// </summary>
        internal static string UI_BranchView_Column_UpstreamCanonicalName {
            get {
                return ResourceManager.GetString("UI_BranchView_Column_UpstreamCanonicalName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Local.
        /// </summary>
        internal static string UI_BranchView_ShowLocal {
            get {
                return ResourceManager.GetString("UI_BranchView_ShowLocal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remote.
        /// </summary>
        internal static string UI_BranchView_ShowRemote {
            get {
                return ResourceManager.GetString("UI_BranchView_ShowRemote", resourceCulture);
            }
        }
    }
}
