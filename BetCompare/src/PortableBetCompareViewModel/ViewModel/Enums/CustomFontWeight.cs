namespace PortableBetCompareViewModel.ViewModel.Enums
{
    /// <summary>
    /// Vertical is the default value, being member zero, so an unset orientation field reads as
    /// Vertical.
    /// </summary>
    public enum CustomFontWeight
    {
        Bold,
        Normal
    }
}
