namespace DalneRia.Models
{
    /// summary: pulls in order items and converts JSON to class
    public class OrderItemType
    {
        public string Description { get; set; }
        /// <summary>
        /// The rate is held as text, so convert it before doing any arithmetic.
        /// </summary>
        public string Rate { get; set; }
    }

 
}
