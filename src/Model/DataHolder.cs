/*
 * A typed read-only view of the DataBindable on the same entity. Data is null unless the stored
 * object is a T.
 */
namespace Model
{
    public class DataHolder<T> : Part where T : DataObject
    {
        [FromThis] private DataBindable dataBindable;

        public DataHolder()
        {
        }

        [InspectedProperty]
        public T Data
        {
            get
            {
                return this.dataBindable.GetData<T>();
            }
        }
    }
}
