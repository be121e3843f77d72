/*
 * Middleware request that bundles optional parts for one server call; each part stays null or zero
 * unless a caller sets it, and Piggy is the only part of a middleware type rather than a protobuf
 * message.
 */
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Middleware
{
    public class MwRequest
    {
        public PModule Module { get; set; }
        public PConnection Connection { get; set; }
        public PPlayersCount PlayersCount { get; set; }
        public PMobileOTP MobileOtp { get; set; }
        public long Referrer { get; set; }
        public bool SkipFormats { get; set; }
        public PPing Ping { get; set; }
        public MwPiggyRequest Piggy { get; set; }
        public PPlinkoRequest Plinko { get; set; }
    }
}
