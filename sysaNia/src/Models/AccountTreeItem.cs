/*
 * Turns a flat list of accounts into a tree: the root node holds the account whose IdNumString
 * equals RootId. Each node's children are the accounts whose leader id equals that node's id, and
 * accounts with no leader also hang directly under the root.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace sysaNia.Models
{
    public partial class AccountTreeItem : ObservableObject
    {
        [ObservableProperty] public Account m_Item;
        [ObservableProperty] public ObservableCollection<AccountTreeItem> m_Childs;

        /// <summary>
        /// Id of the root account, under which hang the accounts without a leader.
        /// </summary>
        const string RootId = "CZ26000245";

        public static AccountTreeItem Generate(IEnumerable<Account> accList)
        {
            var list = accList.ToList();
            // If no account has RootId the root Item is null, but its children are still built
            // under RootId.
            return Generate(list.FirstOrDefault(x => x.IdNumString == RootId), RootId, list);
        }

        static AccountTreeItem Generate(Account acc, string id, IList<Account> list)
        {
            // Leaving out the node's own id stops an account that lists itself as leader from
            // recursing into itself.
            var childs = list.Where(x => x.IdNumString != id
                && (x.GetLeaderIdString() == id || (id == RootId && x.GetLeaderIdString() == null)));

            return new AccountTreeItem()
            {
                Item = acc,
                Childs = new ObservableCollection<AccountTreeItem>(childs.Select(x => Generate(x, x.IdNumString, list)))
            };
        }
    }
}
