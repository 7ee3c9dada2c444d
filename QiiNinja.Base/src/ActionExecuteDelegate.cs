namespace QiiNinja.Base
{
	/// <summary>
	/// Handles the execution of an action on the given subject.
	/// </summary>
	public delegate void ActionExecuteDelegate(ISubject subject);
}
