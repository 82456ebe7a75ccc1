namespace Telranix.SolneVo.PhotoStudio.Core.DataModel
{
    public partial class SampleDataItem
    {
        /// <summary>
        /// Design-time item; the id doubles as its title.
        /// </summary>
        public SampleDataItem(string uniqueId, string fileName)
            : base(uniqueId, fileName, uniqueId)
        {
        }
    }
}
