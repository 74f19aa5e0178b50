/*
 * The gold balance that IGoldSynchronizer carries to storage.
 */
namespace NorneRel.Gold
{
    public interface IGoldData
    {
        int Gold { get; set; }
    }
}
