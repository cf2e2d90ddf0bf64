/*
 * Holds a cancellation entry: its ID, owning company ID and description.
 */
namespace DalneRia.Models
{
    public class Cancellation
    {
        public long ID { get; set; }
        public int CompanyID { get; set; }
        public string Description { get; set; }
    }
}
