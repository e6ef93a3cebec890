/*
 * Expands a Git selection so that related device objects and explicit connectors are carried along
 * with the nodes the user picked. For a defined operation and action with a non-empty request,
 * each requested node is walked. Every node that passes the device-or-connector check is
 * collected, together with its qualifying parents and children, into a set ordered by a shared
 * comparer. The requested nodes are then subtracted, and the remainder is returned as extra nodes
 * to add to the request. The result factory and comparer come from a lazily built bag whose
 * providers the component model injects.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ELREVIA.Git.SelectionVerificationHook
{
	static class APEnvironment
	{
		/// <summary>
		/// Each call asks the injected provider for a result, so the bag is built on the first
		/// call.
		/// </summary>
		public static IGitSelectionVerificationResult CreateGitSelectionVerificationResult()
		{
			return s_bag.Value.GitSelectionVerificationResultProvider.Create();
		}
		
		public static IGitVirtualProjectNodeComparer CreateGitVirtualProjectNodeComparer()
		{
			return s_bag.Value.GitVirtualProjectNodeComparerProvider.Create();
		}
		
		/// <summary>
		/// Lazy defers building the bag, and its dependency injection, until the first factory
		/// call, and builds it only once even with concurrent callers.
		/// </summary>
		static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(()=> new DependencyBag());
	}
	
	class DependencyBag : IDependencyInjectable
	{
		public DependencyBag()
		{
			// Fills the two [InjectSingleInstance] properties of this instance; until this runs
			// they are null.
			ComponentModel.Singleton.InjectDependencies(this, this.GetType());
		}
		#region IDependencyInjectable Members
		
		public void InjectionComplete()
		{
		}
		#endregion
		
		[InjectSingleInstance]
		public ISingleInstanceProvider<IGitSelectionVerificationResult> GitSelectionVerificationResultProvider { get; private set; }
		
		[InjectSingleInstance]
		public ISingleInstanceProvider<IGitVirtualProjectNodeComparer> GitVirtualProjectNodeComparerProvider { get; private set; }
	}

	
	[TypeGuid("{184C73E1-123C-4B8F-B285-ED6E519B6005}")]
	public class GuardFixedConectorsSelectionVerificationHook : IGitSelectionVerificationHook
	{
		/// <summary>
		/// Read once at type initialisation from the class's own TypeGuid attribute, so the
		/// attribute must stay on the class or indexing [0] throws.
		/// </summary>
		public static readonly Guid StaticTypeGuid = ((TypeGuidAttribute) typeof(GuardFixedConectorsSelectionVerificationHook).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;
		
		public GuardFixedConectorsSelectionVerificationHook()
		{
		}

		public Guid TypeGuid
		{
			get { return StaticTypeGuid; }
		}
		
		public IGitSelectionVerificationResult Verify(IGitSelectionVerificationParameters gitSelectionVerificationParameters)
		{
			IGitSelectionVerificationResult resultStatic = APEnvironment.CreateGitSelectionVerificationResult();
									
			// Operation is checked before action, so an undefined operation is reported even when
			// the action is also undefined.
			switch(gitSelectionVerificationParameters.VerificationOperation)
			{
				// An undefined operation is reported as an invalid operation, an undefined
				// action below as an invalid action.
				case GitSelectionVerificationOperation.Undefined:
        			resultStatic.ErrorCause = GitSelectionVerificationErrorCause.InvalidOperation;
            		resultStatic.ErrorMessage = GetType().Name + " failed.";
        			return resultStatic;
        		case GitSelectionVerificationOperation.None:
        			return resultStatic;
        		default:
        			break;
			}
			
			
			switch(gitSelectionVerificationParameters.VerificationAction)
			{
				case GitSelectionVerificationAction.Undefined:
					resultStatic.ErrorCause = GitSelectionVerificationErrorCause.InvalidAction;
            		resultStatic.ErrorMessage = GetType().Name + " failed.";
        			return resultStatic;
				case GitSelectionVerificationAction.None:
					return resultStatic;
				default:
					break;
			}
			
			
			// An empty request skips the expansion and leaves AddToRequest unset on the result.
			if(gitSelectionVerificationParameters.Request.Any())
			{			
				// The comparer decides both ordering and which nodes count as duplicates, so Add
				// and ExceptWith both depend on it.
				var requestSet = new SortedSet<IGitVirtualProjectNode>(ms_projectNodeComparer);

				foreach(var virtualProjectNode in gitSelectionVerificationParameters.Request)
				{
					AddParentAndChildrenRecursively(virtualProjectNode, ref requestSet);					
				}
				
				// Requested nodes that qualified were added during the walk; removing them leaves
				// only the extra nodes. Example: request {A}, with A and its parent P qualifying,
				// yields {A, P}, and after the subtraction only {P}.
				requestSet.ExceptWith(gitSelectionVerificationParameters.Request);


				resultStatic.AddToRequest = new LList<IGitVirtualProjectNode>(requestSet);
			}
			
			
			return resultStatic;
		}
		
		/// <summary>
		/// Checks if a gitVirtualProjectNode is a deleted explicit connector or a device
		/// </summary>
		/// <param name="projectNode">node to check</param>
		/// <returns>True, if the node is a deleted explicit connector or a device</returns>
		static bool IsDeletedDeviceObjectOrExplicitConnector(IGitVirtualProjectNode projectNode)
		{
			// Root, non-object and unselectable nodes fail here, which also ends the upward walk
			// at the root.
			if(projectNode.IsNull 
			   || projectNode.IsRoot 
			   || !projectNode.IsElreviaObject 
			   || !projectNode.IsSelectable)
			   return false;
			
			GitVirtualProjectNodeStatus gitStates = projectNode.GitVirtualProjectNodeStatus;
			
			// Only nodes that differ from a commit or the working tree (added or modified on the
			// side the operation works on) are pulled in; unchanged linked items stay out of the
			// selection.
			if(gitStates != GitVirtualProjectNodeStatus.Added 
				&& gitStates != GitVirtualProjectNodeStatus.Modified)
				return false;

			IGitNode gitNode = projectNode.CurrentGitNode;
			
			// Falls back to the previous git node when there is no current one.
			if(gitNode == null || gitNode.IsNull)
				gitNode = projectNode.PreviousGitNode;
			
			if(gitNode == null || gitNode.IsNull 
			   || !gitNode.IsElreviaObject                 
			   || gitNode.IsElreviaObjectStub)
				return false;
			
			IObject elreviaObj = gitNode.Object;

			if(elreviaObj == null)
				return false;
			
			Type elreviaObjtype = elreviaObj.GetType();
			
			// Subtypes count too, since the check uses assignability rather than exact type.
			return typeof(IDeviceObject).IsAssignableFrom(elreviaObjtype)
				|| typeof(IExplicitConnector).IsAssignableFrom(elreviaObjtype);
		}
		
		public static void AddParentAndChildrenRecursively(IGitVirtualProjectNode projectNode, ref SortedSet<IGitVirtualProjectNode> requestSet)
		{
			// Add returns false for a node already in the set, so each node is expanded once and
			// the parent-child back-links cannot recurse forever.
			if(IsDeletedDeviceObjectOrExplicitConnector(projectNode) && requestSet.Add(projectNode))
			{
				AddParentAndChildrenRecursively(projectNode.ParentNode, ref requestSet);
				foreach(var childNode in projectNode.ChildNodes)
				{
					AddParentAndChildrenRecursively(childNode, ref requestSet);
				}
			}
		}
		
		/// <summary>
		/// Built during static initialisation, which triggers the lazy bag before any Verify call.
		/// </summary>
		static readonly IGitVirtualProjectNodeComparer ms_projectNodeComparer = APEnvironment.CreateGitVirtualProjectNodeComparer();
	}	
}
