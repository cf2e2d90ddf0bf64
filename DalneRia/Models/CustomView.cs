/*
 * Holds one saved view per party. The DefaultView, WeeklyView and Wireless settings are stored as
 * short values, not bool.
 */
namespace DalneRia.Models
{
    public class CustomView
    {
        public long ID { get; set; }
        public long PartyID { get; set; }
        public string Description { get; set; }
        public short DefaultView { get; set; }
        public short WeeklyView { get; set; }
        public short Wireless { get; set; }
    }
}
