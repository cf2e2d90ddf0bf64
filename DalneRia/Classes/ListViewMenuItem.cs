/*
 * Holds a menu entry's id, title and icon, with the page type it opens defaulting to
 * MasterDetailPage1Detail.
 */
using System;

namespace DalneRia.Classes
{
    public class ListViewMenuItem
    {
        public ListViewMenuItem()
        {
            TargetType = typeof(MasterDetailPage1Detail);
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
    }
}
