/*
 * Defines two orientation values; Vertical is member zero, so an unset field reads as Vertical.
 */
namespace PortableBetCompareViewModel.ViewModel
{
    public enum CustomOrientation
    {
        Vertical,
        Horizontal
    }
}
