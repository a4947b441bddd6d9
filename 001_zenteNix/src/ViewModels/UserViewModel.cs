using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// Utilisateur
    /// </summary>
    public class UserViewModel : BaseViewModel<User>
    {
        /// <summary>
        /// Code utilisateur
        /// </summary>
        [Input(null, null, null, null, null, null, null, "User", "UserID", false, null, false, null)]
        public string UserID { get => GetInputValue(nameof(UserID)); set => SetInputValue(value); }

        /// <summary>
        /// Code Entreprise applicant les accès pour ce compte
        /// </summary>
        [Input(null, null, null, null, null, null, null, "User", "CompanyID", false, null, false, null)]
        public string CompanyID { get => GetInputValue(nameof(CompanyID)); set => SetInputValue(value); }

        /// <summary>
        /// Code de connection utilisateur
        /// </summary>
        [Input(null, null, null, null, null, null, null, "User", "UserCode", false, null, false, null)]
        public string UserCode { get => GetInputValue(nameof(UserCode)); set => SetInputValue(value); }

        /// <summary>
        /// Nom de l'utilisateur
        /// </summary>
        [Input(null, null, null, null, null, null, null, "User", "Name", false, null, false, null)]
        public string Name { get => GetInputValue(nameof(Name)); set => SetInputValue(value); }
    }
}
