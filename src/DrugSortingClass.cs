using System;
using System.Collections.Generic;

namespace DrugLib
{
    /// <summary>
    /// Sorts drugs by the name they show.
    /// </summary>
    public class DrugSortingClass : IComparer<Drug>
    {
        public int Compare(Drug x, Drug y)
        {
            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
