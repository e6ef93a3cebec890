namespace PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class GitHistoryStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal GitHistoryStrings() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory.GitHistoryStrings", typeof(GitHistoryStrings).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Author.
        /// </summary>
        internal static string UI_History_Column_Author {
            get {
                return ResourceManager.GetString("UI_History_Column_Author", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date.
        /// </summary>
        internal static string UI_History_Column_Date {
            get {
                return ResourceManager.GetString("UI_History_Column_Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graph.
        /// </summary>
        internal static string UI_History_Column_Graph {
            get {
                return ResourceManager.GetString("UI_History_Column_Graph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message.
        /// </summary>
        internal static string UI_History_Column_Message {
            get {
                return ResourceManager.GetString("UI_History_Column_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SHA.
        /// </summary>
        internal static string UI_History_Column_Sha {
            get {
                return ResourceManager.GetString("UI_History_Column_Sha", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string UI_History_Details_Column_Name {
            get {
                return ResourceManager.GetString("UI_History_Details_Column_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent SHA.
        /// </summary>
        internal static string UI_History_Details_Column_ParentSha {
            get {
                return ResourceManager.GetString("UI_History_Details_Column_ParentSha", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        internal static string UI_History_Details_Column_Path {
            get {
                return ResourceManager.GetString("UI_History_Details_Column_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Physical Path.
        /// </summary>
        internal static string UI_History_Details_Column_PhysicalPath {
            get {
                return ResourceManager.GetString("UI_History_Details_Column_PhysicalPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        internal static string UI_History_Details_Column_Status {
            get {
                return ResourceManager.GetString("UI_History_Details_Column_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to -.
        /// </summary>
        internal static string UI_History_Details_Placeholder {
            get {
                return ResourceManager.GetString("UI_History_Details_Placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Author:.
        /// </summary>
        internal static string UI_History_DetailsHead_Author {
            get {
                return ResourceManager.GetString("UI_History_DetailsHead_Author", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Committer:.
        /// </summary>
        internal static string UI_History_DetailsHead_Committer {
            get {
                return ResourceManager.GetString("UI_History_DetailsHead_Committer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} &lt;{1}&gt; {2}.
        /// </summary>
        internal static string UI_History_Person_Schema {
            get {
                return ResourceManager.GetString("UI_History_Person_Schema", resourceCulture);
            }
        }
    }
}
