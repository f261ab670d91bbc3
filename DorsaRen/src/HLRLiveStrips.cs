/*
 * Passes tournGuid and tournAuth to HLRBaseObject and keeps the strips string as a read-only
 * value.
 */
namespace DorsaRen
{
	public class HLRLiveStrips : HLRBaseObject
	{
		public HLRLiveStrips(string tournGuid, string tournAuth, string strips) : base(tournGuid, tournAuth)
		{
			LiveStrips = strips;
		}
		
		public string LiveStrips { get; }
	}
}
