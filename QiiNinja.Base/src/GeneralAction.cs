using System;

namespace QiiNinja.Base
{
	/// <summary>
	/// General-purpose action that hands execution to the handler given at construction. It never
	/// checks the subject against SubjectType.
	/// </summary>
	public class GeneralAction : IAction
	{
		private string m_ActionName;
		private string m_ActionDescription;
		private string m_ActionIcon;
		private ActionExecuteDelegate m_ExecuteAction;
		private Type m_SubjectType;
		private Boolean m_DefaultAction;
		/// <summary>
		/// Never set by the constructor, so it stays null until assigned through ActionAttribute.
		/// </summary>
		private String m_ActionAttribute;
		private Boolean m_IsActionAttributed;
		
		/// <summary>
		/// Action Constructor
		/// </summary>
		/// <param name="Name">The Action Name</param>
		/// <param name="Description">The Action Description</param>
		/// <param name="Icon">The Action Icon</param>
		/// <param name="executeActionDelegate">This object contains the method to handle the action</param>
		public GeneralAction(string Name, string Description, string Icon, bool defaultaction, bool actionattributed, ActionExecuteDelegate executeActionDelegate, Type subjecttype)
		{
			m_ActionName = Name;
			m_ActionDescription = Description;
			m_ActionIcon = Icon;
			// Trace.Assert only reports a null handler. The object is still built, and Execute
			// then does nothing.
			System.Diagnostics.Trace.Assert((executeActionDelegate != null), "executor received for action " + Name + " is null!");
			m_ExecuteAction = executeActionDelegate;
			m_SubjectType = subjecttype;
			m_DefaultAction = defaultaction;
			// The constructor takes no attribute string, so IsAttributed can be true while
			// ActionAttribute is still null.
			m_IsActionAttributed = actionattributed;
		}
		
		/// <summary>
		/// Execute this action by its own method. Method attribute to execute, preset directly by the programmer!
		/// </summary>
		public void Execute(ISubject subject)
		{
			// With a null handler, Execute returns quietly instead of throwing.
			if(m_ExecuteAction != null)
			{
				m_ExecuteAction(subject);
			}
		}
		
		/// <summary>
		/// This action can always be executed on any subject.
		/// </summary>
		public bool CanExecuteOn(ISubject subject)
		{
			// Always true, whatever the subject type or state, even for a null subject.
			return true;
		}
		
		public Type SubjectType
		{
			get
			{
				return this.m_SubjectType;
			}
		}
		
		public bool IsDefault
		{
			get
			{
				return this.m_DefaultAction;
			}
		}
		
		/// <summary>
		/// Settable after construction. IsAttributed does not follow changes to this value.
		/// </summary>
		public String ActionAttribute 
		{
			set
			{
				this.m_ActionAttribute = value;
			}
			get
			{
				return this.m_ActionAttribute;
			}
		}
		
		public Boolean IsAttributed
		{
			get
			{
				return this.m_IsActionAttributed;
			}
		}
		
		public String Name {
			get {
				return m_ActionName;
			}
		}
		
		public String Description {
			get {
				return m_ActionDescription;
			}
		}
		
		public String Icon {
			set{
				this.m_ActionIcon = value;
			}
			get { 
				return m_ActionIcon;
			}
		}
	}
}
