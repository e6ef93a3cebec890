using System;

namespace PELTELOR.ElreVia.GitShared
{
    /// <summary>
    /// Shared marker values and identifiers used across the Git plug-in parts.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Marks "no object"; callers compare against this instead of checking for null.
        /// </summary>
        internal static readonly Guid INVALID_OBJECT_GUID = Guid.Empty;
        /// <summary>
        /// Marks "no project"; valid handles are expected to differ from -1.
        /// </summary>
        internal const int INVALID_PROJECT_HANDLE = -1;
        /// <summary>
        /// Count value for a task whose number of items is not known in advance.
        /// </summary>
        internal const int TASK_WITHOUT_ITEMS_COUNT = -1;

        /// <summary>
        /// Number of leading hex characters shown when a commit hash is abbreviated, e.g. 40
        /// characters shortened to 7.
        /// </summary>
        internal const int SHORT_SHA1_DEFAULT_LENGTH = 7;

        /// <summary>
        /// GUID of workspace sub-objects in Extras-tab (string representation: "{6470A90F-B7CB-43ac-9AE5-94B2338B4573}")
        /// </summary>
        internal static readonly Guid GUID_WORKSPACEOBJECT = new Guid(0x6470a90f, 0xb7cb, 0x43ac, 0x9a, 0xe5, 0x94, 0xb2, 0x33, 0x8b, 0x45, 0x73);

        /// <summary>
        /// GUID of diff-view-factory (string representation: "{D88D5B21-A5A3-44be-9A00-A0C03DAB7E84}")
        /// </summary>
        internal static readonly Guid GUID_DIFFVIEWFACTORY = new Guid(0xd88d5b21, 0xa5a3, 0x44be, 0x9a, 0x0, 0xa0, 0xc0, 0x3d, 0xab, 0x7e, 0x84);

        /// <summary>
        /// GUID of project-info-object (string representation: "{11C0FC3A-9BCF-4dd8-AC38-EFB93363E521}")
        /// </summary>
        internal static readonly Guid GUID_PROJECTINFOOBJECT = new Guid(0x11C0FC3A, 0x9BCF, 0x4dd8, 0xAC, 0x38, 0xEF, 0xB9, 0x33, 0x63, 0xE5, 0x21);

        /// <summary>
        /// GUID of a project-info folder (string representation: "{401DF53A-9A9A-46ed-A364-915901325EDA}")
        /// </summary>
        internal static readonly Guid GUID_PROJECTINFOFOLDEROBJECT = new Guid(0x401df53a, 0x9a9a, 0x46ed, 0xa3, 0x64, 0x91, 0x59, 0x01, 0x32, 0x5e, 0xda);

        /// <summary>
        /// GUID of the virtual library info folder object
        /// </summary>
        internal static readonly Guid GUID_LIBRARYINFOFOLDEROBJECT = new Guid(0xc8706b13, 0x1f28, 0x4097, 0x8c, 0x35, 0xc1, 0x2a, 0xa6, 0x82, 0x42, 0x51);
    }
}
