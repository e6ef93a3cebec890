/*
 * Represents one node of a commit history graph: each node wraps a GitHistoryCommit and holds
 * lists of parent and child nodes. Links are added in one direction at a time, so linking two
 * nodes takes AddChild on one and AddParent on the other. The add methods validate their input
 * through CheckArgument. Equality and hashing delegate to the wrapped commit.
 */
using PELTELOR.ElreVia.Git.GitIntegration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    public sealed class GitHistoryGraphNode : IGitHistoryGraphNode
    {
        private readonly GitHistoryCommit internalCommit;
        private List<IGitHistoryGraphNode> parentNodes;
        private List<IGitHistoryGraphNode> childNodes;

        /// <summary>
        /// These return the live lists, so callers can add or remove links directly, without the
        /// checks in CheckArgument.
        /// </summary>
        public List<IGitHistoryGraphNode> Parents => parentNodes;
        public List<IGitHistoryGraphNode> Children => childNodes;


        /// <summary>
        /// Lists passed in are stored as given, not copied, so later changes to them show up in the
        /// node; null lists become new empty ones.
        /// </summary>
        public GitHistoryGraphNode(GitHistoryCommit commit, List<IGitHistoryGraphNode> parents = null, List<IGitHistoryGraphNode> children = null)
        {
            if (commit != null)
            {
                internalCommit = commit;
            }
            else
            {
                throw new ArgumentNullException("commit");
            }
            parentNodes = parents ?? new List<IGitHistoryGraphNode>();
            childNodes = children ?? new List<IGitHistoryGraphNode>();
        }

        public IGitHistoryCommit Commit => internalCommit;

        public void AddChild(IGitHistoryGraphNode child)
        {
            CheckArgument(child);
            if(childNodes == null)
            {
                childNodes = new List<IGitHistoryGraphNode>();
            }
            childNodes.Add(child);
        }
        /// <summary>
        /// Rejects null, empty or null-containing lists before appending anything, so a rejected
        /// call leaves the children unchanged.
        /// </summary>
        public void AddChilds(List<IGitHistoryGraphNode> childs)
        {
            CheckArgument(childs);
            if (childNodes == null)
            {
                childNodes = new List<IGitHistoryGraphNode>();
            }
            childNodes.AddRange(childs);
        }

        public void AddParent(IGitHistoryGraphNode parent)
        {
            CheckArgument(parent);
            if (parentNodes == null)
            {
                parentNodes = new List<IGitHistoryGraphNode>();
            }
            parentNodes.Add(parent);
        }

        public void AddParents(List<IGitHistoryGraphNode> parents)
        {
            CheckArgument(parents);
            if (parentNodes == null)
            {
                parentNodes = new List<IGitHistoryGraphNode>();
            }
            parentNodes.AddRange(parents);
        }


        public override bool Equals(object obj)
        {
            return Equals(obj as GitHistoryGraphNode);
        }

        /// <summary>
        /// Nodes are equal when their commits are, meaning the same SHA, branch and project handle.
        /// Links are ignored, so two nodes with different parents can still match.
        /// </summary>
        public bool Equals(GitHistoryGraphNode other)
        {
            return other != null &&
                   internalCommit.Equals(other.internalCommit);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + internalCommit.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Any null throws ArgumentException. For a node list, an empty list throws, and so does
        /// any null element, e.g. a list [a, null]. Other objects pass once the null check
        /// succeeds.
        /// </summary>
        private static void CheckArgument(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentException($"Argument {obj} is null");
            }else if(obj is List<IGitHistoryGraphNode>)
            {
                if((obj as List<IGitHistoryGraphNode>).Count == 0)
                {
                    throw new ArgumentException($"Given List {obj} is empty");
                }

                if((obj as List<IGitHistoryGraphNode>).Count(elem => elem == null) != 0)
                {
                    throw new ArgumentException($"Given List {obj} contains null objects" );
                }
            }
        }
    }
}
