/*
 * A marker for data model classes; it declares no members.
 */
namespace NorneRel.Data
{
	public interface IDataModel
	{
	}
}
