using QiiNinja.Base;
using QiiNinja.Core.Ranking;

namespace QiiNinja.Core.Store
{
    /// <summary>
    /// A subject or an action as a line of a slot, with the rank and matched positions of the
    /// last search.
    /// </summary>
    internal class SearchableObject : ISearchable
    {
        private IObject m_Object;

        public SearchableObject(IObject searchedObject)
        {
            m_Object = searchedObject;
        }

        public string Name
        {
            get { return m_Object.Name; }
        }

        public string Description
        {
            get { return m_Object.Description; }
        }

        public string Icon
        {
            get { return m_Object.Icon; }
            set { m_Object.Icon = value; }
        }

        public double Rank { get; set; }

        public MutableIndexSet HitMask { get; set; }
    }
}
