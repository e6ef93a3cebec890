namespace PELTELOR.ElreVia.GitIntegrationWin.Credentials {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CredentialStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CredentialStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PELTELOR.ElreVia.GitIntegrationWin.Credentials.CredentialStrings", typeof(CredentialStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string UI_Certificate_Error_Key {
            get {
                return ResourceManager.GetString("UI_Certificate_Error_Key", resourceCulture);
            }
        }
        
        internal static string UI_Certificate_Error_Message {
            get {
                return ResourceManager.GetString("UI_Certificate_Error_Message", resourceCulture);
            }
        }
        
        internal static string UI_Credential_Delete_Incorrect_Stored_No {
            get {
                return ResourceManager.GetString("UI_Credential_Delete_Incorrect_Stored_No", resourceCulture);
            }
        }
        
        internal static string UI_Credential_Delete_Incorrect_Stored_Yes {
            get {
                return ResourceManager.GetString("UI_Credential_Delete_Incorrect_Stored_Yes", resourceCulture);
            }
        }
        
        internal static string UI_Credential_Possibly_Incorrect_Key {
            get {
                return ResourceManager.GetString("UI_Credential_Possibly_Incorrect_Key", resourceCulture);
            }
        }
        
        internal static string UI_Credential_Possibly_Incorrect_Message {
            get {
                return ResourceManager.GetString("UI_Credential_Possibly_Incorrect_Message", resourceCulture);
            }
        }
        
        internal static string UI_Credential_Possibly_Incorrect_Stored_Key {
            get {
                return ResourceManager.GetString("UI_Credential_Possibly_Incorrect_Stored_Key", resourceCulture);
            }
        }
        
        internal static string UI_Credential_Possibly_Incorrect_Stored_Message {
            get {
                return ResourceManager.GetString("UI_Credential_Possibly_Incorrect_Stored_Message", resourceCulture);
            }
        }
        
        internal static string UI_Credential_TooManyRedirectsOrAuthRetries_Key {
            get {
                return ResourceManager.GetString("UI_Credential_TooManyRedirectsOrAuthRetries_Key", resourceCulture);
            }
        }
        
        internal static string UI_Credential_TooManyRedirectsOrAuthRetries_Message {
            get {
                return ResourceManager.GetString("UI_Credential_TooManyRedirectsOrAuthRetries_Message", resourceCulture);
            }
        }
        
        internal static string UI_CredentialPrompt_Cancel {
            get {
                return ResourceManager.GetString("UI_CredentialPrompt_Cancel", resourceCulture);
            }
        }
        
        internal static string UI_CredentialPrompt_Error_Password {
            get {
                return ResourceManager.GetString("UI_CredentialPrompt_Error_Password", resourceCulture);
            }
        }
        
        internal static string UI_CredentialPrompt_Error_User {
            get {
                return ResourceManager.GetString("UI_CredentialPrompt_Error_User", resourceCulture);
            }
        }
        
        internal static string UI_CredentialPrompt_Header {
            get {
                return ResourceManager.GetString("UI_CredentialPrompt_Header", resourceCulture);
            }
        }
        
        internal static string UI_CredentialPrompt_Login {
            get {
                return ResourceManager.GetString("UI_CredentialPrompt_Login", resourceCulture);
            }
        }
        
        internal static string UI_CredentialPrompt_Password {
            get {
                return ResourceManager.GetString("UI_CredentialPrompt_Password", resourceCulture);
            }
        }
        
        internal static string UI_CredentialPrompt_SaveCreds {
            get {
                return ResourceManager.GetString("UI_CredentialPrompt_SaveCreds", resourceCulture);
            }
        }
        
        internal static string UI_CredentialPrompt_User {
            get {
                return ResourceManager.GetString("UI_CredentialPrompt_User", resourceCulture);
            }
        }
    }
}
