using System;

namespace QiiNinja.Base
{
	/// <summary>
	/// Contract for something the launcher can run on a subject. Name, Description and Icon come
	/// from IObject.
	/// </summary>
	public interface IAction : IObject
	{
		/// <summary>
		/// Executes this action on the given subject.
		/// </summary>
		void Execute(ISubject subject);
		
		/// <summary>
		/// Can this action be performed by the given subject.
		/// </summary>
		Boolean CanExecuteOn(ISubject subject);
		
		/// <summary>
		/// The type of subjects this action can operate on.
		/// </summary>
		Type SubjectType { get; }
		
		/// <summary>
		/// Is this the default action for this subject.
		/// </summary>
		Boolean IsDefault { get; }
		
		/// <summary>
		/// If assigned (not null), this action will be executed instead of the user's default one
		/// by the launcher, when qiininja is started using a commandline attribute
		/// </summary>
		String ActionAttribute { set; get; }
		
		/// <summary>
		/// If assigned (not null), this action will be executed instead of the user's default one
		/// </summary>
		Boolean IsAttributed { get; }
	}
}
