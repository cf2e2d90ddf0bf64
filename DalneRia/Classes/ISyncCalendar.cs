using DalneRia.Models;

namespace DalneRia.Classes
{
    /// <summary>
    /// Interface for adding events into mobile app calendar.
    /// </summary>
    public interface ISyncCalendar
    {
        /// <summary>
        /// Call AccessGranted first and GrantAccess only when it returns false.
        /// </summary>
        bool AccessGranted();
        bool GrantAccess();

        void SetCalendar(string cal);
        string[] GetCalendars();

        bool AddEvent(Activity obj);

        bool DeleteEvents();

        bool DeleteEvent(int id);
    }
}
