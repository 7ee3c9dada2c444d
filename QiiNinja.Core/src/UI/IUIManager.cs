/*
 * Lists the reasons the UI is shown or hidden. Declares a UI provider that receives a UIManager,
 * reacts to show/hide, escape, tab and text entry, and lists, activates and exposes its display
 * slots.
 */
using System.Collections.Generic;
namespace QiiNinja.Core.UI
{
    public enum ShowHideReason
    {
        EnterKey,
        Hotkey,
        NotifyIcon
    }

    internal interface IUIProvider
    {
        void RegisterUIManager(UIManager Manager);

        void ShowHideAction(ShowHideReason reason);

        bool IsUIVisible();

        void EscapeAction();

        void TabAction();

        void ActivateUISlot(int slotIndex);

        List<IUIDisplaySlot> GetListOfUISlots();

        IUIDisplaySlot CurrentDisplaySlot { get; }

        void TextEntryAction();
    }
}
