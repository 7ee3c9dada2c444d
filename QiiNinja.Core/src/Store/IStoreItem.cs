/*
 * Declares an item that holds its owning store, can remove itself from it, registers actions and
 * runs a default one.
 */
using QiiNinja.Core.Utils;

namespace QiiNinja.Core.Store
{
    public interface IStoreItem : QiiNinja.Base.IObject
    {
        IStore Store { get; set;}

        void RemoveItemFromStore();

        void RegisterParentActions();

        void RegisterActions();

        void ExecuteDefaultAction();
    }
}
