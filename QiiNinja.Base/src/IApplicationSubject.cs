/*
 * Adds a read-only Executable string to the subject and object contracts.
 */
using System;

namespace QiiNinja.Base
{
	public interface IApplicationSubject : ISubject, IObject
	{
		String Executable { get; }
	}
}
