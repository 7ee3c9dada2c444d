using System.Collections.Generic;

namespace QiiNinja.Base
{
	/// <summary>
	/// An item found by a scanner that offers the actions it supports.
	/// </summary>
	public interface ISubject : IObject
	{
		/// <summary>
		/// Build a List of Actions on this Subject!
		/// </summary>
		List<IAction> GetListOfActions();
	}
}
