/*
 * Two form modes: Wizard is 0 and therefore the default, and Dialog is 1.
 */
namespace IXREFEN.ALRAVIA.WinUI.BaseForms
{
    public enum WizardFormMode
    {
        Wizard,
        Dialog
    }
}
