/*
 * Declares an empty public class with no members or behaviour.
 */
namespace BetCompareModel
{
	public class Class1
	{
	}
}
