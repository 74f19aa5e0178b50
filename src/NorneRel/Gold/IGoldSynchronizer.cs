namespace NorneRel.Gold
{
    /// <summary>
    /// Carries the balance to storage and reports balances that arrive from it.
    /// </summary>
    public interface IGoldSynchronizer
    {
        event System.Action<IGoldData> OnGoldUpdate;

        void Synchronize(IGoldData goldData);
    }
}
