using NorneRel.Data;

namespace NorneRel.Gold
{
    public class GoldDataMerger : DataMergerAbstract<GoldData>
    {
        public GoldDataMerger() : base() { }

        /// <summary>
        /// Keeps whichever side holds more gold, and a null side yields the other. Equal amounts,
        /// such as 50 against 50, return the remote value.
        /// </summary>
        protected override GoldData ProcessMerge(GoldData localValue, GoldData remoteValue)
        {
			if (localValue == null)
				return remoteValue;
			if (remoteValue == null)
				return localValue;

            if(localValue.Gold > remoteValue.Gold)
                return localValue;
            else
                return remoteValue;
        }
    }
}
