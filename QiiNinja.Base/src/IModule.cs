/*
 * Declares a named object that reports its implemented types as a Type array.
 */
using System;

namespace QiiNinja.Base
{
	public interface IModule : IObject
	{
		Type[] ImplementedTypeList();
	}
}
