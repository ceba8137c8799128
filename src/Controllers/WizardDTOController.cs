using IXREFEN.ALRAVIA.Shared;

namespace IXREFEN.ALRAVIA.Controllers
{
    /// <summary>
    /// Contains database configuration/settings (information navigated by the wizard).
    /// </summary>
    public class DTOWizardData
    {
        public AddinSettings CurrentAddinSettings;
        
        /// <summary>
        /// Default DTO Wizard Data Constructor
        /// </summary>
        public DTOWizardData()
        {
        }

        /// <summary>
        /// DTO Wizard Data Constructor
        /// </summary>
        internal DTOWizardData(AddinSettings addinSettings)
        {
            this.CurrentAddinSettings = addinSettings;
        }
        
    }

    /// <summary>
    /// Creates DTO Wizard Data  object for use by View Wizard Main class
    /// </summary>
    public sealed class DTOWizardDataFactory
    {
        private DTOWizardDataFactory()
        {
        }

        /// <summary>
        /// Gets DTO Wizard Data
        /// </summary>
        public static DTOWizardData GetDTOWizardData(AddinSettings addinSettings)
        {
            return new DTOWizardData(addinSettings);
        }
    }
}
