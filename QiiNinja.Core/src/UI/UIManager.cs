using System.Collections.Generic;
using System.Windows.Forms;
using QiiNinja.Base;
using QiiNinja.Core.Ranking;
using QiiNinja.Core.Store;

namespace QiiNinja.Core.UI
{
    /// <summary>
    /// The controller between the keys, the stores and the UI provider: the first slot searches the
    /// enabled stores, the second lists the actions of the item selected in the first.
    /// </summary>
    internal class UIManager
    {
        private IUIProvider m_Provider;
        private List<IStore> m_Stores;
        private IRankProvider m_RankProvider = new AbbreviationRankProvider();

        public UIManager(IUIProvider provider, List<IStore> stores)
        {
            m_Provider = provider;
            m_Stores = stores;
            provider.RegisterUIManager(this);
        }

        public List<IStore> Stores
        {
            get { return m_Stores; }
        }

        public void ShowHide(ShowHideReason reason)
        {
            m_Provider.ShowHideAction(reason);
        }

        /// <summary>
        /// Fills the current slot with the matches of its search key, or with its initial items
        /// when the key is empty.
        /// </summary>
        public void Search()
        {
            IUIDisplaySlot slot = m_Provider.CurrentDisplaySlot;
            SortedDisplayItemList results = new SortedDisplayItemList();
            if (!slot.IsInSearchMode)
            {
                results = slot.InitialDisplayItems;
            }
            else if (slot == m_Provider.GetListOfUISlots()[0])
            {
                foreach (IStore store in m_Stores)
                {
                    store.GetResults(slot.SearchKey, results);
                }
            }
            else
            {
                foreach (ActionItem item in slot.InitialDisplayItems.Items)
                {
                    results.AddRanked(new ActionItem(item.Action), slot.SearchKey, m_RankProvider);
                }
            }
            slot.UpdateDisplaySlot(slot.SearchKey, 0, results.Items);
        }

        /// <summary>
        /// Returns whether the key was one of the launcher's own.
        /// </summary>
        public bool ProcessKey(Keys key)
        {
            List<IUIDisplaySlot> slots = m_Provider.GetListOfUISlots();
            IUIDisplaySlot slot = m_Provider.CurrentDisplaySlot;
            switch (key)
            {
                case Keys.Up:
                    slot.SelectPreviousItemFromDetails();
                    break;
                case Keys.Down:
                    slot.SelectNextItemFromDetails();
                    break;
                case Keys.Escape:
                    m_Provider.EscapeAction();
                    break;
                case Keys.Back:
                    if (slot.BackKeyPressed())
                    {
                        Search();
                    }
                    else if (slot != slots[0])
                    {
                        m_Provider.ActivateUISlot(0);
                    }
                    break;
                case Keys.Tab:
                    if (slot == slots[0] && slot.IsTABPossible)
                    {
                        ShowActions((StoreItem)slot.SelectedDisplayItem);
                    }
                    break;
                case Keys.Enter:
                    Execute();
                    break;
                default:
                    return false;
            }
            return true;
        }

        private void ShowActions(StoreItem item)
        {
            m_Provider.TabAction();
            SortedDisplayItemList actions = m_Provider.CurrentDisplaySlot.InitialDisplayItems;
            actions.Items.Clear();
            foreach (IAction action in item.Actions)
            {
                ActionItem actionItem = new ActionItem(action);
                actionItem.Rank = action.IsDefault ? 1 : 0;
                actions.Add(actionItem);
            }
            m_Provider.CurrentDisplaySlot.EraseSearchKey();
        }

        /// <summary>
        /// Enter: the first slot runs its item's default action, the second the selected action on
        /// that item; then the window hides.
        /// </summary>
        private void Execute()
        {
            IUIDisplaySlot slot = m_Provider.CurrentDisplaySlot;
            if (!slot.SelectCurrentItemFromDetails())
            {
                return;
            }
            StoreItem item = (StoreItem)m_Provider.GetListOfUISlots()[0].SelectedDisplayItem;
            if (slot == m_Provider.GetListOfUISlots()[0])
            {
                item.ExecuteDefaultAction();
            }
            else
            {
                item.ExecuteAction(((ActionItem)slot.SelectedDisplayItem).Action);
            }
            m_Provider.ShowHideAction(ShowHideReason.EnterKey);
        }
    }

    /// <summary>
    /// An action as a line of the second slot.
    /// </summary>
    internal class ActionItem : SearchableObject
    {
        public ActionItem(IAction action) : base(action)
        {
            Action = action;
        }

        public IAction Action { get; private set; }
    }
}
