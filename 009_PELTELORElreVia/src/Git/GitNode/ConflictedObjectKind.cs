namespace PELTELOR.ElreVia.Git.GitNode
{
    /// <summary>
    /// The side of a conflicted object: ours is the version of the current branch, theirs the
    /// version being merged in.
    /// </summary>
    public enum ConflictedObjectKind
    {
        Ours,
        Theirs,
    }
}
