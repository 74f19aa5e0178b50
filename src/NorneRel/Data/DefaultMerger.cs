/*
 * Adds nothing to DataMergerAbstract beyond giving it a public parameterless constructor.
 */
namespace NorneRel.Data
{
    public class DefaultMerger<T> : DataMergerAbstract<T> where T : new()
    {
        public DefaultMerger() : base() { }
    }
}
