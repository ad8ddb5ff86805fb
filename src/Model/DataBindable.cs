/*
 * A Part holding any DataObject. GetData returns it cast to the requested type, or null when the
 * type differs.
 */
namespace Model
{
    [Factory]
    public class DataBindable : Part, IDataBindable
    {
        public DataBindable()
        {
        }

        #region utilities

        [InspectedProperty]
        public DataObject Data { get; set; }

        #endregion

        public T GetData<T>() where T : DataObject
        {
            return this.Data as T;
        }
    }
}
