using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.Shared.Publisher;

namespace IXREFEN.ALRAVIA.Controllers
{
    /// <summary>
    /// Contains Wizard control logic
    /// </summary>
    public class WizardController : BaseController
    {
        private MainController m_mainController;

        #region constructors

        /// <summary>
        /// Constructs Wizard controller et default state/panel
        /// </summary>
        public WizardController(DTOWizardData dtoViewData, Navigator navigator, MainController mainController)
            : base(dtoViewData, navigator)
        {
            m_mainController = mainController;
        }

        /// <summary>
        /// Constructs Wizard conmtroller setting it a starting state/panel
        /// </summary>
        public WizardController(DTOWizardData dtoViewData, Navigator navigator, int initialStateId, MainController mainController)
            : base(dtoViewData, navigator)
        {
            m_mainController = mainController;
            GotoState(initialStateId);
        }

        #endregion

        /// <summary>
        /// Returns Main Controller instance to the form class
        /// </summary>
        public MainController GetMainController()
        {
            return m_mainController;
        }

        /// <summary>
        /// Attach subscriber per IPublisher
        /// </summary>
        public void AttachSubscriber(ISubscriber subscriber)
        {
            m_mainController.AttachSubscriber(subscriber);
        }

        /// <summary>
        /// Detach subscriber per IPublisher
        /// </summary>
        public void DetachSubscriber(ISubscriber subscriber)
        {
            m_mainController.DetachSubscriber(subscriber);
        }

        public AddinSettings GetNewSettings()
        {
            return ((DTOWizardData)Data).CurrentAddinSettings;
        }
    }
}
