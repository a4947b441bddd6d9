namespace zenteNix.ViewModels
{
    /// <summary>
    /// Movements of the equipment out on the contract of a check.
    /// </summary>
    public class EquipmentOutListViewModel : BaseListViewModel<MouvementViewModel, CheckViewModel>
    {
        public EquipmentOutListViewModel(CheckViewModel check) : base(check)
        {
        }
    }
}
