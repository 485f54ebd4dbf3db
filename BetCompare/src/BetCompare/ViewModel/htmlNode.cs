/*
 * Declares an empty internal class with no members.
 */
namespace BetCompare.ViewModel
{
	class htmlNode
	{
	}
}
