using System.Collections.Generic;
using QiiNinja.Base;
using QiiNinja.Core.Utils;

namespace QiiNinja.Core.Store
{
    /// <summary>
    /// A scanner's subject as an item of its store, with the actions that can run on it.
    /// </summary>
    internal class StoreItem : SearchableObject, IStoreItem
    {
        private ISubject m_Subject;
        private List<IAction> m_Actions = new List<IAction>();

        public StoreItem(ISubject subject) : base(subject)
        {
            m_Subject = subject;
        }

        public IStore Store { get; set; }

        public List<IAction> Actions
        {
            get { return m_Actions; }
        }

        public void RemoveItemFromStore()
        {
            Store.RemoveItem(this);
        }

        public void RegisterParentActions()
        {
            m_Actions.Add(new GeneralAction("Remove", "Removes " + Name + " from " + Store.StoreName, null, false, false, subject => RemoveItemFromStore(), typeof(ISubject)));
        }

        public void RegisterActions()
        {
            m_Actions.AddRange(m_Subject.GetListOfActions());
        }

        /// <summary>
        /// Runs the action whose ActionAttribute is the one QiiNinja was started with, else the
        /// default action.
        /// </summary>
        public void ExecuteDefaultAction()
        {
            string attribute = ApplicationEnvironment.ActionAttribute;
            IAction action = m_Actions.Find(candidate => attribute != null && candidate.IsAttributed && candidate.ActionAttribute == attribute);
            ExecuteAction(action ?? m_Actions.Find(candidate => candidate.IsDefault));
        }

        public void ExecuteAction(IAction action)
        {
            action.Execute(m_Subject);
        }
    }
}
