/*
 * Holds one fencer's live scoring state and renders name, country and the two lamp flags as a
 * short text line.
 */
using ValneTix.Api.v1;
using ValneTix.Cyrano;
using ValneTix.Common;
using DorsaRen.Properties;
using System.Net.Http;

namespace DorsaRen
{
	public class HLRLiveScoreFencer
	{
		public long ID { get; set; }
		public string Name{ get; set; }
		public string Country { get; set; }
		public bool ScoreLamp { get; set; }
		public bool WhiteLamp { get; set; }
		public int Score { get; set; }
		public bool Pri { get; set; }
		public int NumYellow { get; set; }
		public int NumRed { get; set; }
		public int NumPCards { get; set; }

		public override string ToString()
		{
			// Each lamp adds one character, or "-" when off; for example, Name "A", Country "B",
			// ScoreLamp on and WhiteLamp off gives "A (B) C-".
			return $"{Name} ({Country}) {(ScoreLamp ? "C" : "-")}{(WhiteLamp ? "W" : "-")}";
		}
	}
}
