/*
 * A transfer merge always keeps the local gold value and discards the remote one.
 */
using NorneRel.Data;

namespace NorneRel.Gold
{
    public class GoldDataTransferMerger : DataMergerAbstract<GoldData>
    {
        public GoldDataTransferMerger() : base() { }

        protected override GoldData ProcessMerge(GoldData localValue, GoldData remoteValue)
        {
            return localValue;
        }
    }
}
