/*
 * Synchronized list type used for each decision node's children, guarded by the base class lock.
 */
#region Usings

using System.Collections.Generic;

#endregion

namespace CaldaVel.MiteTia.Platform.Engine
{
	public class ClassifierDecisionNodeCollection : System.Collections.Generic.SynchronizedCollection<ClassifierDecisionNode>
	{
		public ClassifierDecisionNodeCollection() : base() { }
	}
}
