/*
 * Declares no members, so it only marks a type.
 */
namespace NorneRel.Gold
{
    public interface IGoldManager
    {
    }
}
