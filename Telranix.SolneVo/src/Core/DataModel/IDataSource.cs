/*
 * Contract for looking up a DataEntry by its path.
 */
namespace Telranix.SolneVo.Core.DataModel
{
    public interface IDataSource
    {
        DataEntry GetItem(string path);
    }
}
