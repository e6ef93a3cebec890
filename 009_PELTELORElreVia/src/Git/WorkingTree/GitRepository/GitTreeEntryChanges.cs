/*
 * Adapts one LibGit2Sharp TreeEntryChanges, together with a parent SHA string and the new and old
 * IGitNode for the entry, to IGitTreeEntryChanges. Path, mode and change status come from the
 * wrapped change, while name, object type and embedded-object types come from the nodes. Getters
 * mostly fall back to an empty string, an empty list, null or Unmodified when their source is
 * missing. When no node object gives a type, the type name is derived from the path by recognising
 * .gitignore and .gitattributes. LibGit2Sharp ChangeKind values are translated to GitChangeKind.
 */
namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    using System;
    using System.Collections.Generic;

    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Git.GitIntegration;

    using ChangeKind = global::LibGit2Sharp.ChangeKind;
    using TreeEntryChanges = global::LibGit2Sharp.TreeEntryChanges;

    /// <summary>
    /// The git tree entry class
    /// </summary>
    public class GitTreeEntryChanges: IGitTreeEntryChanges
    {
        /// <summary>
        /// Only the four-argument constructor assigns this, and the factory rejects null, so every
        /// instance the factory returns holds a non-null change.
        /// </summary>
        private readonly TreeEntryChanges _treeEntryChanges;

        private GitTreeEntryChanges()
        {
        }

        private GitTreeEntryChanges(GitTreeEntryChanges treeEntryChanges)
        {
        }

        private GitTreeEntryChanges(
            TreeEntryChanges treeEntryChanges,
            string parentSha, 
            IGitNode gitNode,
            IGitNode oldGitNode)
        {
            _treeEntryChanges = treeEntryChanges;
            GitNode = gitNode;
            OldGitNode = oldGitNode;
            ParentSha = parentSha;
        }

        /// <summary>
        /// oldNode is optional; when it is omitted, OldName returns an empty string, OldObjectType
        /// returns null and OldEmbeddedObjectTypes returns an empty list.
        /// </summary>
        public static GitTreeEntryChanges CreateGitTreeEntryChanges(
            TreeEntryChanges treeEntryChanges, 
            string parentSha,
            IGitNode gitNode,
            IGitNode oldNode = null)
        {
            // The check matters because FilterGitSpecificFiles dereferences the wrapped change
            // without testing it for null.
            if (null == treeEntryChanges)
            {
                throw new ArgumentNullException("treeEntryChanges");
            }

            // Without a node, Name and ObjectType fall back to empty or null values, while parentSha
            // and oldNode are still kept.
            return new GitTreeEntryChanges(treeEntryChanges, parentSha, gitNode, oldNode);
        }

        public string Name
        {
            get
            {
                // A null node, a null name and an empty name all count as missing and yield
                // string.Empty.
                if (!string.IsNullOrEmpty(GitNode?.Name))
                {
                    return GitNode.Name;
                }

                return string.Empty;
            }
        }

        public string Path
        {
            get
            {
                if (_treeEntryChanges?.Path != null)
                {
                    return _treeEntryChanges.Path;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Null when there is no node or the node has no object; this null is what sends
        /// ObjectTypeName to the path-based fallback.
        /// </summary>
        public Type ObjectType => GitNode?.Object?.GetType();

        public string ObjectTypeName
        {
            get
            {
                if (null != ObjectType)
                {
                    return ObjectType.Name;
                }

                // For example, with no node object, the path "sub/.gitignore" gives ".gitignore"
                // and "a.object" gives an empty string.
                return FilterGitSpecificFiles(false);
            }
        }

        /// <summary>
        /// The test looks for a substring, not an exact file name, so a match anywhere in the path
        /// counts; .gitignore is checked first, so a path containing both names returns
        /// ".gitignore".
        /// </summary>
        private string FilterGitSpecificFiles(bool usingOld)
        {
            string path = usingOld ? _treeEntryChanges.OldPath : _treeEntryChanges.Path;

            if (path.Contains(".gitignore"))
            {
                return ".gitignore";
            }

            if (path.Contains(".gitattributes"))
            {
                return ".gitattributes";
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a new list on every read, with one Type per embedded object in enumeration order
        /// and duplicates kept; it is empty when the node, its object or the collection is missing.
        /// </summary>
        public IEnumerable<Type> EmbeddedObjectTypes
        {
            get
            {
                IList<Type> types = new List<Type>();
                if (GitNode?.Object?.EmbeddedObjects != null)
                {
                    foreach (IEmbeddedObject iEmbeddedObject in GitNode?.Object?.EmbeddedObjects)
                    {
                        types.Add(iEmbeddedObject.GetType());
                    }
                }

                return types;

            }
        }

        /// <summary>
        /// Formats the LibGit2Sharp Mode value with ToString, giving the enum member's name.
        /// </summary>
        public string ModeString
        {
            get
            {
                if (null != _treeEntryChanges)
                {
                    return _treeEntryChanges.Mode.ToString();
                }

                return string.Empty;
            }
        }

        public IGitNode GitNode { get; private set; }

        public string OldName
        {
            get
            {
                if (!string.IsNullOrEmpty(OldGitNode?.Name))
                {
                    return OldGitNode.Name;
                }

                return string.Empty;
            }
        }

        public string OldPath
        {
            get
            {
                if (_treeEntryChanges?.OldPath != null)
                {
                    return _treeEntryChanges.OldPath;
                }

                return string.Empty;
            }
        }

        public Type OldObjectType => OldGitNode?.Object?.GetType();

        public string OldObjectTypeName
        {
            get
            {
                if (null != OldObjectType)
                {
                    return OldObjectType.Name;
                }

                return FilterGitSpecificFiles(true);
            }
        }

        /// <summary>
        /// Mirrors EmbeddedObjectTypes, but reads from OldGitNode.
        /// </summary>
        public IEnumerable<Type> OldEmbeddedObjectTypes
        {
            get
            {
                IList<Type> types = new List<Type>();
                if (OldGitNode?.Object?.EmbeddedObjects != null)
                {
                    foreach (IEmbeddedObject iEmbeddedObject in OldGitNode?.Object?.EmbeddedObjects)
                    {
                        types.Add(iEmbeddedObject.GetType());
                    }
                }

                return types;

            }
        }

        public string OldModeString
        {
            get
            {
                if (_treeEntryChanges != null)
                {
                    return _treeEntryChanges.OldMode.ToString();
                }

                return string.Empty;
            }
        }

        public IGitNode OldGitNode { get; private set; }

        /// <summary>
        /// Gives the name of the translated GitChangeKind from Status, not the raw LibGit2Sharp
        /// value.
        /// </summary>
        public string StatusString
        {
            get
            {
                if (_treeEntryChanges != null)
                {
                    return Status.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Maps each listed LibGit2Sharp ChangeKind to the GitChangeKind with the same name; any
        /// other value falls back to Unmodified instead of throwing.
        /// </summary>
        public static GitChangeKind TranslateChangeKind(ChangeKind changeKind)
        {
            switch (changeKind)
            {
                case ChangeKind.Unmodified:
                    return GitChangeKind.Unmodified;
                case ChangeKind.Added:
                    return GitChangeKind.Added;
                case ChangeKind.Deleted:
                    return GitChangeKind.Deleted;
                case ChangeKind.Modified:
                    return GitChangeKind.Modified;
                case ChangeKind.Renamed:
                    return GitChangeKind.Renamed;
                case ChangeKind.Copied:
                    return GitChangeKind.Copied;
                case ChangeKind.Ignored:
                    return GitChangeKind.Ignored;
                case ChangeKind.Untracked:
                    return GitChangeKind.Untracked;
                case ChangeKind.TypeChanged:
                    return GitChangeKind.TypeChanged;
                case ChangeKind.Unreadable:
                    return GitChangeKind.Unreadable;
                case ChangeKind.Conflicted:
                    return GitChangeKind.Conflicted;
                default:
                    return GitChangeKind.Unmodified;
            }
        }

        public GitChangeKind Status
        {
            get
            {
                if (_treeEntryChanges != null)
                {
                    return TranslateChangeKind(_treeEntryChanges.Status);
                }
                return GitChangeKind.Unmodified;
            }
        }

        /// <summary>
        /// Stored exactly as passed to the factory, with no validation, so it may be null.
        /// </summary>
        public string ParentSha { get; private set; }
    }
}
