/*
 * Settable holder for a team Name, implementing IEquipeModel with no further behaviour.
 */
namespace BetCompareModel.Model
{
	public class EquipeModel : IEquipeModel
	{
		public string Name { get; set; }
	}
}
