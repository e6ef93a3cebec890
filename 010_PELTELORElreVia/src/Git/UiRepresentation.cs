/*
 * Maps git object states, change kinds, path validation results and the current git operation to
 * the colors and localized texts the UI shows, and resolves icons for git nodes. The static
 * constructor fills two shared caches before any member runs: a list of strongly saturated dark
 * known colors, from which GetColorForString picks a stable color per string, and an icon cache
 * keyed by an object's type plus the types of its embedded objects. The remaining members are
 * stateless switch lookups into the StatusColor constants and the resource string tables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.GitIntegrationWin.Views.Status;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core;
using ValidationResult = PELTELOR.ElreVia.Git.Services.FileSystemService.ValidationResult;

namespace PELTELOR.ElreVia.Git
{
    [ExcludeFromCodeCoverage]
    internal static class UiRepresentation
    {
        internal const string UNKNOWN_OBJECT_IN_DIFF_KEY = "UnknownObjectInDiff";

        /// <summary>
        /// Filled once by InitializeStringColorCache in KnownColor enum order; GetColorForString
        /// indexes straight into it, so changing the filter or the order changes which color every
        /// label gets.
        /// </summary>
        private static List<Color> s_stringColorCache;
        /// <summary>
        /// A known color is kept only if its brightness is below 0.7 and its saturation above 0.8.
        /// </summary>
        private const float STRING_COLOR_BRIGHTNESS_THRESHOLD = 0.7f;
        private const float STRING_COLOR_SATURATION_THRESHOLD = 0.8f;
        /// <summary>
        /// Keyed by the node object's type together with the list of its embedded objects' types,
        /// in enumeration order.
        /// </summary>
        private static LDictionary<Tuple<Type, List<Type>>, Image> m_objectTypeIconCache;

        /// <summary>
        /// Runs once, before the first member access, so both caches exist before GetColorForString
        /// or GetIconForObjectType reads them.
        /// </summary>
        static UiRepresentation()
        {
            m_objectTypeIconCache = new LDictionary<Tuple<Type, List<Type>>, Image>();
            InitializeStringColorCache();
        }

        /// <summary>
        /// Only index-side states get a color here; working-tree states such as NewInWorkdir,
        /// Conflicted or Ignored fall through to NORMAL.
        /// </summary>
        internal static Color GetDominantIndexStatusColor(GitObjectStatusInfo statusInfo)
        {
            switch (statusInfo.GitObjectStatus)
            {
                case GitObjectStatus.Nonexistent:
                    return StatusColor.UNREADABLE;
                case GitObjectStatus.NewInIndex:
                    return StatusColor.ADDED;
                case GitObjectStatus.ModifiedInIndex:
                case GitObjectStatus.RenamedInIndex:
                case GitObjectStatus.TypeChangeInIndex:
                    return StatusColor.MODIFIED;
                case GitObjectStatus.DeletedFromIndex:
                    return StatusColor.DELETED;
                default:
                    return StatusColor.NORMAL;
            }
        }

        /// <summary>
        /// The mirror of the index mapping: index-side states such as NewInIndex give NORMAL, while
        /// Conflicted and Ignored get colors of their own.
        /// </summary>
        internal static Color GetDominantWorkingTreeStatusColor(GitObjectStatusInfo statusInfo)
        {
            switch (statusInfo.GitObjectStatus)
            {
                case GitObjectStatus.Nonexistent:
                case GitObjectStatus.Unreadable:
                    return StatusColor.UNREADABLE;
                case GitObjectStatus.NewInWorkdir:
                    return StatusColor.ADDED;
                case GitObjectStatus.DeletedFromWorkdir:
                    return StatusColor.DELETED;
                case GitObjectStatus.ModifiedInWorkdir:
                case GitObjectStatus.TypeChangeInWorkdir:
                case GitObjectStatus.RenamedInWorkdir:
                    return StatusColor.MODIFIED;
                case GitObjectStatus.Conflicted:
                    return StatusColor.CONFLICT;
                case GitObjectStatus.Ignored:
                    return StatusColor.IGNORED;
                default:
                    return StatusColor.NORMAL;
            }
        }

        /// <summary>
        /// Renamed and TypeChanged share the MODIFIED color with Modified; only Added, Deleted and
        /// Unreadable differ.
        /// </summary>
        internal static Color GetChangeKindColor(GitChangeKind changeKind)
        {
            switch (changeKind)
            {
                case GitChangeKind.Added:
                    return StatusColor.ADDED;
                case GitChangeKind.Deleted:
                    return StatusColor.DELETED;
                case GitChangeKind.Modified:
                case GitChangeKind.Renamed:
                case GitChangeKind.TypeChanged:
                    return StatusColor.MODIFIED;
                case GitChangeKind.Unreadable:
                    return StatusColor.UNREADABLE;
                default:
                    return StatusColor.NORMAL;
            }
        }
        
        /// <summary>
        /// Walks every KnownColor value, system colors included, and keeps those passing both
        /// thresholds.
        /// </summary>
        private static void InitializeStringColorCache()
        {
            s_stringColorCache = new List<Color>();
            foreach (var knownColor in Enum.GetValues(typeof(KnownColor)))
            {
                Color color = Color.FromKnownColor((KnownColor)knownColor);
                         
                // Example: Red (255,0,0) has brightness 0.5 and saturation 1.0, so it is kept;
                // White has brightness 1.0 and is dropped.
                if (color.GetBrightness() < STRING_COLOR_BRIGHTNESS_THRESHOLD && color.GetSaturation() > STRING_COLOR_SATURATION_THRESHOLD)
                {
                    s_stringColorCache.Add(color);
                }
            }
        }

        /// <summary>
        /// The same string always yields the same color as long as the cache content is unchanged;
        /// MD5 only serves to turn the string into a byte.
        /// </summary>
        public static System.Drawing.Color GetColorForString(string labelName)
        {
            // An empty string is rejected the same way as null.
            if (string.IsNullOrEmpty(labelName))
            {
                throw new ArgumentNullException("labelName");
            }
            
            // The first hash byte (0 to 255) divided by 255 gives a fraction from 0 to 1, which is
            // scaled to the cache size; with 40 colors, byte 128 gives 128 / 255 * 40 = 20.07,
            // floored to index 20.
            using (var md5 = MD5.Create())
            {
                // Use the first byte of the label name's hash to calculate the color.
                int cachePosition =
                    (int)Math.Floor((md5.ComputeHash(Encoding.UTF8.GetBytes(labelName))[0] / 255f) *
                    s_stringColorCache.Count);
                // Byte 255 would give exactly Count, one past the end, so it is clamped to the
                // last index; an empty cache would make this -1 and the lookup below would throw.
                cachePosition = Math.Min(cachePosition, s_stringColorCache.Count - 1);

                return s_stringColorCache[cachePosition];
            }
        }

        /// <summary>
        /// Dark backgrounds get white text, light ones black: ADDED (0,160,0) has brightness 0.31
        /// and gets white, Gold (255,215,0) has 0.5 and gets black.
        /// </summary>
        public static System.Drawing.Brush GetFontBrushForBackground(Color backgroundColor)
        {
            if (backgroundColor.GetBrightness() > 0.4)
            {
                return System.Drawing.Brushes.Black;
            }
            else
            {
                return System.Drawing.Brushes.White;
            }
        }

        // Gets an icon for the object type of the node.
        // The node may also refer to a non-existing object.
        // Then the git empty icon will be shown.
        // First calculation is slow. The results will be cached.
        internal static Image GetIconForObjectType(IGitNode gitNode)
        {
            // Also receives the cached icon from TryGetValue.
            Image objectIcon;

            // default, if no icon can be rendered
            Image res = Resources.Ico_Git_Empty.ToBitmap();

            // Declared outside the try so the catch block can build its cache key from whatever
            // was gathered before the failure.
            Type type = null;
            List<Type> embeddedObjectList = null;

            try
            {
                type = gitNode?.Object?.GetType();
                // A node without an object returns the empty icon and adds nothing to the cache.
                if (null == type)
                {
                    return res;
                }

                // Embedded types are collected in enumeration order, so the same types in another
                // order form a different key.
                embeddedObjectList = new List<Type>();
                var embeddedObjects = gitNode?.Object?.EmbeddedObjects;
                if (embeddedObjects != null)
                {
                    foreach (var embeddedObject in embeddedObjects)
                    {
                        embeddedObjectList.Add(embeddedObject.GetType());
                    }
                }

                var key = new Tuple<Type, List<Type>>(type, embeddedObjectList);
                if (m_objectTypeIconCache.TryGetValue(key, out objectIcon))
                {
                    res = objectIcon;
                }
                else
                {
                    // Icon sources are tried in order: the default editor view factory's dynamic
                    // icon, then that factory's static small icon, then the first object factory
                    // registered for the type.
                    var defaultEditorViewFactoryGuid =
                        APEnvironment.Engine.Frame.ViewFactoryManager.GetDefaultEditorViewFactory(
                            type, embeddedObjectList.ToArray());

                    var editorViewFactory =
                        APEnvironment.Engine.Frame.ViewFactoryManager.GetEditorViewFactory(
                            defaultEditorViewFactoryGuid);

                    // A dynamic icon is taken from this particular object's meta object stub, yet
                    // it is stored under the type-based key like every other result.
                    if (editorViewFactory is IHasDynamicIcons)
                    {
                        var metaObjectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(
                            gitNode.ProjectHandle, gitNode.ObjectGuid);

                        objectIcon = ((IHasDynamicIcons)editorViewFactory).GetSmallIcon(metaObjectStub).ToBitmap();
                    }
                    else if (editorViewFactory?.SmallIcon != null)
                    {
                        objectIcon = editorViewFactory.SmallIcon.ToBitmap();
                    }
                    else
                    {
                        var objectFactories = APEnvironment.ObjectMgr.ObjectFactoryManager.GetFactories(
                            type);

                        IObjectFactory objectFactory = null;
                        // Only a null factory list falls back to the empty icon; an empty list
                        // leaves objectFactory null and objectIcon unchanged.
                        if (objectFactories != null)
                        {
                            if (objectFactories.Length > 0)
                            {
                                objectFactory = objectFactories[0];
                            }

                            if (objectFactory != null)
                            {
                                objectIcon = objectFactory.SmallIcon.ToBitmap();
                            }
                        }
                        else
                        {
                            objectIcon = Resources.Ico_Git_Empty.ToBitmap();
                        }
                    }

                    // Add is used rather than the indexer, so the entry is written only on the
                    // miss path.
                    m_objectTypeIconCache.Add(key, objectIcon);
                    res = objectIcon;
                }
            }
            catch
            {
                // Any failure during the lookup records the empty icon under the key of the type
                // and embedded list collected so far and returns it.
                objectIcon = Resources.Ico_Git_Empty.ToBitmap();
                var key = new Tuple<Type, List<Type>>(type, embeddedObjectList);
                m_objectTypeIconCache.Add(key, objectIcon);
                res = objectIcon;
            }

            return res;
        }

        #region Localization

        /// <summary>
        /// OK yields an empty text; Unknown and any value without a case get the generic unknown
        /// error text.
        /// </summary>
        public static string GetLocalizedText(ValidationResult value)
        {
            switch (value)
            {
                case ValidationResult.OK: return string.Empty;
                case ValidationResult.PathIncomplete: return Strings.Error_PathIncomplete;
                case ValidationResult.PathNotExisting: return Strings.Error_PathNotExisting;
                case ValidationResult.PathNotRooted: return Strings.Error_PathNotRooted;
                case ValidationResult.WrongFileExtension: return Strings.Error_WrongFileExtension;
                case ValidationResult.SyntaxError: return Strings.Error_Syntax;
                case ValidationResult.FileAlreadyExisting: return Strings.Error_FileAlreadyExisting;
                case ValidationResult.DirectoryNotEmpty: return Strings.Error_DirectoryNotEmpty;
                case ValidationResult.GitRepositoryFolder: return Strings.Error_GitRepositoryFolder;
                default: return Strings.Error_Unknown;
            }
        }

        /// <summary>
        /// The index and working tree variants of a change share one text.
        /// </summary>
        public static string GetLocalizedText(GitObjectStatus status)
        {
            // Index and working-tree variants share one text each; Nonexistent and any value
            // without a case fall to the non-existent text.
            switch (status)
            {
                case GitObjectStatus.Unaltered: return StatusStrings.UI_Status_Unaltered;
                case GitObjectStatus.NewInIndex:
                case GitObjectStatus.NewInWorkdir: return StatusStrings.UI_Status_New;
                case GitObjectStatus.ModifiedInIndex:
                case GitObjectStatus.ModifiedInWorkdir: return StatusStrings.UI_Status_Modified;
                case GitObjectStatus.DeletedFromIndex:
                case GitObjectStatus.DeletedFromWorkdir: return StatusStrings.UI_Status_Deleted;
                case GitObjectStatus.RenamedInIndex:
                case GitObjectStatus.RenamedInWorkdir: return StatusStrings.UI_Status_Renamed;
                case GitObjectStatus.TypeChangeInIndex:
                case GitObjectStatus.TypeChangeInWorkdir: return StatusStrings.UI_Status_TypeChanged;
                case GitObjectStatus.Unreadable: return StatusStrings.UI_Status_Unreadable;
                case GitObjectStatus.Ignored: return StatusStrings.UI_Status_Ignored;
                case GitObjectStatus.Conflicted: return StatusStrings.UI_Status_Conflicted;
                default: return StatusStrings.UI_Status_NonExistent;
            }
        }

        #endregion

        #region Label Color

        /// <summary>
        /// Fixed colors returned by the status and change-kind mappers above; CONFLICT and IGNORED
        /// are reached only from the working-tree mapper.
        /// </summary>
        internal static class StatusColor
        {
            internal static readonly Color CONFLICT = Color.FromArgb(255, 0, 0);
            internal static readonly Color ADDED = Color.FromArgb(0, 160, 0);
            internal static readonly Color MODIFIED = Color.FromArgb(0, 50, 160);
            internal static readonly Color DELETED = Color.FromArgb(100, 0, 0);
            internal static readonly Color IGNORED = Color.FromArgb(128, 128, 128);
            internal static readonly Color UNREADABLE = Color.DarkRed;
            internal static readonly Color NORMAL = Color.Black;
        }

        internal static class OperationColor
        {
            internal static readonly Color MERGING = Color.DarkOrange;
            internal static readonly Color CONFLICTS = Color.Red;
        }

        internal static class LabelColor
        {
            internal static readonly Color TAGS = Color.Gold;
            internal static readonly Color REMOTE_BRANCHES = Color.LightGoldenrodYellow;
        }

        #endregion


        #region State

        /// <summary>
        /// Only a merge has a status text; every other operation yields an empty string.
        /// </summary>
        public static string GetLocalizedText(CurrentGitOperation currentOperation)
        {
            switch (currentOperation)
            {
                case CurrentGitOperation.Merge: return StatusStrings.UI_Status_View_State_Merge_Text;
                default: return string.Empty;
            }            
        }

        /// <summary>
        /// Tooltip counterpart of GetLocalizedText; likewise empty for anything but a merge.
        /// </summary>
        public static string GetLocalizedDescription(CurrentGitOperation currentOperation)
        {
            switch (currentOperation)
            {
                case CurrentGitOperation.Merge: return StatusStrings.UI_Status_View_State_Merge_TTT;
                default: return string.Empty;
            }
        }

        #endregion
    }
}
