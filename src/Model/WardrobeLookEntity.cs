/*
 * Gives a look backed by figure data a Published flag, read from its LookEntity component.
 */
using System.Common;

namespace Model
{
    [Aggregate(typeof(LookEntity))]
    [Factory]
    public class WardrobeLookEntity : DataHolder<FigureData>
    {
        public bool Published
        {
            get
            {
                return this.GetComponent<LookEntity>().Published;
            }
        }
    }
}
