/*
 * Holds a gold count as a public field, also exposed through IGoldData's explicit property.
 */
namespace NorneRel.Gold
{
    public class GoldData : IGoldData
    {
        public GoldData() { }

        public int Gold;
        int IGoldData.Gold { get { return Gold; } set { Gold = value; } }
    }
}
