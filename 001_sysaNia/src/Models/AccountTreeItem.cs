using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace sysaNia.Models
{
    public partial class AccountTreeItem : ObservableObject
    {
        [ObservableProperty] public Account m_Item;
        [ObservableProperty] public ObservableCollection<AccountTreeItem> m_Childs;

        public static AccountTreeItem Generate(IEnumerable<Account> accList)
        {
            return null;
        }
    }
}
