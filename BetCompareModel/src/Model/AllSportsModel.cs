/*
 * Plain container for sport models. SportsCount is an independent property that changes only when
 * a caller sets it.
 */
namespace BetCompareModel.Model
{
	using System.Collections.Generic;

	public class AllSportsModel : IAllSportsModel
	{
		public AllSportsModel()
		{
			this.Sports = new List<ISportModel>();
		}

		public List<ISportModel> Sports { get; set; }

		public int SportsCount { get; set; }
	}
}
