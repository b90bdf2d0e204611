/*
 * Per-player MessagePack record of one added offer: which offer it is, when it was added, and its
 * use count.
 */
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class OfferState
    {
        [Key(1)]
        public string OfferId;
        [Key(2)]
        public long AddTimestamp;
        [Key(3)]
        public int Used;
    }
}
