namespace PELTELOR.ElreVia.Git {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Strings {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PELTELOR.ElreVia.Git.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The object was loaded incompletely: some of its values could not be read..
        /// </summary>
        internal static string Error_DeserializedIncompletely {
            get {
                return ResourceManager.GetString("Error_DeserializedIncompletely", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Internal error: {0}.
        /// </summary>
        internal static string Error_InternalError {
            get {
                return ResourceManager.GetString("Error_InternalError", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading the file '{0}' failed..
        /// </summary>
        internal static string Error_LoadingFileFailed {
            get {
                return ResourceManager.GetString("Error_LoadingFileFailed", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading the object of the file '{0}' failed..
        /// </summary>
        internal static string Error_LoadingGitNodeFailed {
            get {
                return ResourceManager.GetString("Error_LoadingGitNodeFailed", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The object '{0}' is in the way: an object named '{1}' exists already..
        /// </summary>
        internal static string Error_ObjectNotUnique {
            get {
                return ResourceManager.GetString("Error_ObjectNotUnique", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The merge is not committed yet..
        /// </summary>
        internal static string Error_UncommitedMerge {
            get {
                return ResourceManager.GetString("Error_UncommitedMerge", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The project has a merge that is not committed yet. Discard the merge and close the project?.
        /// </summary>
        internal static string Error_UncommitedMergePreventsClose {
            get {
                return ResourceManager.GetString("Error_UncommitedMergePreventsClose", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The repository holds objects of unknown types, which cannot be taken into the project:
        ///{0}.
        /// </summary>
        internal static string Error_UnknownObjectsResync {
            get {
                return ResourceManager.GetString("Error_UnknownObjectsResync", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The Git repository of the project..
        /// </summary>
        internal static string GitProjectArchiveCategory_Description {
            get {
                return ResourceManager.GetString("GitProjectArchiveCategory_Description", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git repository.
        /// </summary>
        internal static string GitProjectArchiveCategory_Name {
            get {
                return ResourceManager.GetString("GitProjectArchiveCategory_Name", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to (none).
        /// </summary>
        internal static string NullGitNode_DisplayPath {
            get {
                return ResourceManager.GetString("NullGitNode_DisplayPath", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: add.
        /// </summary>
        internal static string Task_Git_Add {
            get {
                return ResourceManager.GetString("Task_Git_Add", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: add all.
        /// </summary>
        internal static string Task_Git_AddAll {
            get {
                return ResourceManager.GetString("Task_Git_AddAll", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: check out branch {0}.
        /// </summary>
        internal static string Task_Git_CheckoutBranch {
            get {
                return ResourceManager.GetString("Task_Git_CheckoutBranch", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: clone {0}.
        /// </summary>
        internal static string Task_Git_Clone {
            get {
                return ResourceManager.GetString("Task_Git_Clone", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: commit.
        /// </summary>
        internal static string Task_Git_Commit {
            get {
                return ResourceManager.GetString("Task_Git_Commit", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: commit all.
        /// </summary>
        internal static string Task_Git_Commit_Complete {
            get {
                return ResourceManager.GetString("Task_Git_Commit_Complete", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: init.
        /// </summary>
        internal static string Task_Git_Init {
            get {
                return ResourceManager.GetString("Task_Git_Init", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: merge branch {0}.
        /// </summary>
        internal static string Task_Git_MergeBranch {
            get {
                return ResourceManager.GetString("Task_Git_MergeBranch", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: pull.
        /// </summary>
        internal static string Task_Git_Pull {
            get {
                return ResourceManager.GetString("Task_Git_Pull", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: push {0}.
        /// </summary>
        internal static string Task_Git_Push {
            get {
                return ResourceManager.GetString("Task_Git_Push", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: reset hard.
        /// </summary>
        internal static string Task_Git_ResetHardAll {
            get {
                return ResourceManager.GetString("Task_Git_ResetHardAll", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: reset mixed.
        /// </summary>
        internal static string Task_Git_ResetMixed {
            get {
                return ResourceManager.GetString("Task_Git_ResetMixed", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Git: reset mixed all.
        /// </summary>
        internal static string Task_Git_ResetMixedAll {
            get {
                return ResourceManager.GetString("Task_Git_ResetMixedAll", Culture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synchronize.
        /// </summary>
        internal static string Task_Synchronize {
            get {
                return ResourceManager.GetString("Task_Synchronize", Culture);
            }
        }
    }
}
