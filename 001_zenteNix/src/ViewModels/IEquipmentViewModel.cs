namespace zenteNix.ViewModels
{
    /// <summary>
    /// What a check shows of its item, whether stock equipment or a subleased item.
    /// </summary>
    public interface IEquipmentViewModel
    {
        string ID { get; }

        LineCardListViewModel LineCardListViewModel { get; }

        EquipmentNoteListViewModel EquipmentNotes { get; }
    }
}
