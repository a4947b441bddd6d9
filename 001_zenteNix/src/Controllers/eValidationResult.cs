namespace zenteNix.Controllers
{
    /// <summary>
    /// Outcome of saving or leaving an editable view: OK after a successful save, None when there
    /// was nothing to do; Save, Ignore and Cancel are the answers to the leave-page question.
    /// </summary>
    public enum eValidationResult
    {
        None,
        OK,
        Save,
        Ignore,
        Cancel
    }
}
