using zenteNix.Helpers;

namespace zenteNix.WebServices
{
    /// <summary>
    /// Déclare les types possibles d'interfaces avec l'application web
    /// </summary>
    public enum EExtractType
    {
        /// <summary>
        /// Pas d'interface actuellement avec l'application web
        /// </summary>
        NoSync = 0,

        /// <summary>
        /// Interface par extraction également appelé mode "manuel"
        /// </summary>
        Extraction,

        /// <summary>
        /// Interface par échange de données entre l'application et l'application web également appelé mode "automatique"
        /// </summary>
        Sync,

        /// <summary>
        /// Réinstallation : toutes les données de la tablette sont renvoyées
        /// </summary>
        Restore
    }
}
