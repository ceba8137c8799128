namespace IXREFEN.ALRAVIA
{
    /// <summary>
    /// Configuration source
    /// </summary>
    public enum ConfigurationSavedBy { UI, SE };

    // DELEGATES
    /// <summary>
    /// add-in configuration saved delegate
    /// </summary>
    public delegate void DelegateConfigurationSaved(object sender, ConfigurationSavedArgs e);
    public delegate void DelegateConfigurationUpdated(object sender, IXREFEN.ALRAVIA.Controllers.ControllerDataUpdatedArgs e);
    public delegate void OnSyncEndedEventHandler();
}

namespace IXREFEN.ALRAVIA.Controllers
{
    // DELEGATES
    /// <summary>
    /// Controller data updated delegate
    /// </summary>
    public delegate void DelegateConfigurationUpdated(object sender, ControllerDataUpdatedArgs e);
    public delegate void DelegateControllerDataUpdated(object sender, ControllerDataUpdatedArgs e);

    /// <summary>
    /// Wizard states
    /// </summary>
    public enum WizardState { Welcome, Main, Finish }

    /// <summary>
    /// IWizard View transition interface for interaction between Wizard View and Wizard Controller
    /// </summary>
    public interface IWizardViewTransition
    {
        /// <summary>
        ///  Handle Wizard Next button event
        /// </summary>
        bool DoNext();

        /// <summary>
        ///  Handle Wizard Back button event
        /// </summary>
        bool DoBack();

        /// <summary>
        ///  Handle Wizard Cancel button event
        /// </summary>
        bool DoCancel();

        /// <summary>
        ///  Handle Wizard Finish button event
        /// </summary>
        bool DoFinish();

        bool IsWizardMode { get; }

        void WizardActivated();

        void Navigate(int state);
    }
}
