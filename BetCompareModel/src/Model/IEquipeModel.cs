/*
 * Contract for a team that exposes only a settable Name.
 */
namespace BetCompareModel.Model
{
	public interface IEquipeModel
	{
		string Name { get; set; }
	}
}
