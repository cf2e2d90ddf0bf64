/*
 * Holds a company's name, member notes and message and notification counts. It can also carry a
 * nested MessageRootObject with its messages.
 */
namespace DalneRia.Models
{
    public class Company
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsBusy { get; set; }
        public string MemberNotes { get; set; }
        public int MessageCount { get; set; }
		public int NotificationCount { get; set; }
		public MessageRootObject MessageList { get; set; }
    }
}
