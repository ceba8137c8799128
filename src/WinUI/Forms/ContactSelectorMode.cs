/*
 * Internal selection actions; None is zero, so it is the default value.
 */
namespace IXREFEN.ALRAVIA.WinUI.Forms
{
    internal enum ContactSelectorMode
    { 
        None,
        SelectAll,
        DeselectAll,
        SelectHighlighted,
        DeselectHighlighted
    };
}
