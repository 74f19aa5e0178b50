/*
 * Declares no members, so it only marks a type.
 */
namespace NorneRel.Purchase
{
    public interface IItemDataGenerator
    {
    }
}
