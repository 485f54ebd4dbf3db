/*
 * Contract for a collection of sport models with a separately stored count.
 */
namespace BetCompareModel.Model
{
	using System.Collections.Generic;

	public interface IAllSportsModel
	{
		List<ISportModel> Sports { get; set; }
		int SportsCount { get; set; }
	}
}
