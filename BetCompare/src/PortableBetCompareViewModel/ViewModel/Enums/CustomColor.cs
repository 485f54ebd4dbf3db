namespace PortableBetCompareViewModel.ViewModel.Enums
{
    /// <summary>
    /// Red is member zero, so an unset field of this type reads as Red rather than Black.
    /// </summary>
    public enum CustomColor
    {
        Red,
        Black
    }
}
