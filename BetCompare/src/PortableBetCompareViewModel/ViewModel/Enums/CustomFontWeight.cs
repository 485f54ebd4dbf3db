/*
 * Defines two font weights; Bold is member zero, so an unset field reads as Bold.
 */
namespace PortableBetCompareViewModel.ViewModel.Enums
{
    public enum CustomFontWeight
    {
        Bold,
        Normal
    }
}
