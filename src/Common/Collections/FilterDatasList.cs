/*
 * A List of FilterData given its own type; the three constructors pass straight to List's empty,
 * capacity and copy constructors and add no behaviour.
 */
using System.Collections.Generic;
using IBardCoreStructure.DataElements;

namespace iBardWpfClient.Common.Collections
{
    public class FilterDatasList : List<FilterData>
    {
        public FilterDatasList()
        {
        }

        public FilterDatasList(int capacity)
            : base(capacity)
        {
        }

        public FilterDatasList(IEnumerable<FilterData> collection)
            : base(collection)
        {
        }


    }
}
