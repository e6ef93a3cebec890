/*
 * Shared git constants: sentinel values for an invalid project handle, a task with no item count
 * and an invalid object GUID, a short SHA-1 length, and several fixed GUIDs.
 */
using System;

namespace PELTELOR.ElreVia.GitShared
{
  //------------------------------------------------------------------------------
  /// <summary>
  /// Internal Git Constants Definitions
  /// </summary>
  //------------------------------------------------------------------------------
  public static class Constants
  {
    public const int INVALID_PROJECT_HANDLE = -1;
    internal const int TASK_WITHOUT_ITEMS_COUNT = -1;
    /// <summary>
    /// Seven hex characters, the length git uses by default when it abbreviates a SHA-1.
    /// </summary>
    internal const int SHORT_SHA1_DEFAULT_LENGTH = 7;

    /// <summary>
    /// These are static readonly rather than const because C# does not allow Guid as a constant
    /// type.
    /// </summary>
    public static readonly Guid INVALID_OBJECT_GUID = Guid.Empty;
    internal static readonly Guid GUID_WORKSPACEOBJECT = new Guid("{6470A90F-B7CB-43ac-9AE5-94B2338B4573}");
    internal static readonly Guid GUID_DIFFVIEWFACTORY = new Guid("{D88D5B21-A5A3-44be-9A00-A0C03DAB7E84}");
    internal static readonly Guid GUID_PROJECTINFOOBJECT = new Guid("{11C0FC3A-9BCF-4dd8-AC38-EFB93363E521}");
    internal static readonly Guid GUID_PROJECTINFOFOLDEROBJECT = new Guid("{401DF53A-9A9A-46ed-A364-915901325EDA}");
    internal static readonly Guid GUID_LIBRARYINFOFOLDEROBJECT = new Guid("{C8706B13-1F28-4097-8C35-C12AA6824251}");
  };
} // namespace PELTELOR.ElreVia.GitShared
