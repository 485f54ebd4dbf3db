/*
 * Three filtering levels with explicit values 0 through 2.
 */
namespace BetCompare.ViewModel
{
    public enum SafeSearchFiltering
    {
        Active = 0,
        Moderate = 1,
        Off = 2
    }
}
