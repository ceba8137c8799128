/*
 * Two layouts, one label or two labels; OneLabel is zero and the default.
 */
namespace IXREFEN.ALRAVIA.WinUI.Forms
{
    public enum LayoutType
    {
        OneLabel,
        TwoLabels
    }
}
