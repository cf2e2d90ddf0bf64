/*
 * Groups the integer-coded enumerations for party kinds, schedule pairings, schedule visibility,
 * permissions and application types. Every member has an explicit value, so reordering or
 * inserting members leaves existing numbers unchanged.
 */
namespace DalneRia.Classes
{
    public enum EnumPartyType
    {
        ePilot = 1,
        ePlane = 2,
        eMechanic = 3,
        eSystemUser = 4,
        eKioskUser = 5,
        eFrontDeskUser = 6,
        eCustomer = 7,
        eSquadron = 8,
        eStaffLimited = 9,
        eComponent = 10,
        eManager = 11
    }

    public enum enumScheduleType
    {
        ePilotPlane = 1,
        ePilotInstructor = 2,
        eInstructorPlane = 3,
        eMechanicPlane = 4,
        eInstructorInstructor = 5,
        eStaffMeeting = 6,
        eEventClass = 7,
        eCustomerPlane = 8,
        eCustomerPIC = 9,
        eCustomerSIC = 10,
        ePilotIndResource = 11,
        eBuffer = 12,
        eSafetyPilotPlane = 13,
        eObserverPlane = 14,
        eSafetyPilotInstructor = 15,
        eObserverInstructor = 16
    }

    /// <summary>
    /// eAll is 0, the default for this enum type, so an unassigned field of this type reads as
    /// eAll.
    /// </summary>
    public enum enumScheduleAccessType
    {
        eAll = 0,
        eAdminsInsturctors = 1,
        eAdminsOnly = 2
    }

    /// <summary>
    /// Values skip 4, 6 and 7. Casting one of those integers still gives an enumPermissions value,
    /// but it matches no named member.
    /// </summary>
    public enum enumPermissions
    {
        eSchedule = 1,
        eDispatch = 2,
        eInvoice = 3,
        eGradeLessons = 5,
        eEditPilot = 8,
        eViewPilot = 9,
        eAccountant = 10,
        eMechanic = 11,
        eEditCurriculum = 12,
        eDeleteLessons = 13,
        eEnrollDropStudents = 14,
        eDispatchStatus = 15,
        eFlightInfoFile = 16,
        eMessaging = 17,
        eReportAccounting = 18,
        eReportDispatch = 19,
        eReportCurriculum = 20,
        eReportMisc = 21,
        eReportMaintenance = 22,
        eDepositPendingOrder = 23
    }


    /// <summary>
    /// Value 4 has no member here, so casting 4 gives an unnamed enumAppTypeID.
    /// </summary>
    public enum enumAppTypeID
    {
        eFlightSchool = 1,
        eResource = 2,
        eCharter = 3,
        eMaintenance = 5
    }

}
