/*
 * Holds a car count with two integer lists, Current and New, which both start empty; nothing here
 * ties Count to either list's length.
 */
using System.Collections.Generic;

namespace IxveTor.Communication
{
    public class Master_GarageCars
    {
        public int Count { get; set; }
        public List<int> Current { get; set; }
        public List<int> New { get; set; }

        public Master_GarageCars(int count)
        {
            Count = count;
            Current = new List<int>();
            New = new List<int>();
        }
    }
}
