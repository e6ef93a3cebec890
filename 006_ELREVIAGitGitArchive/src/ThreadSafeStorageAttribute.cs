/*
 * Declares an empty marker attribute that can only be applied to classes.
 */
using System;
using PELTELOR.ElreVia.Core.Components;

namespace ELREVIA.Git.GitArchive
{
	[AttributeUsage(AttributeTargets.Class)]
	[ReleasedClass]
	public class ThreadSafeStorageAttribute : Attribute
	{

	}
}
