/*
 * A read-only pilot page. The id constructor binds a busy placeholder pilot, then starts an
 * asynchronous load. The load calls GetPilot with the id and App.webUser.ID, and parses the one
 * JSON response three times: into pilot, user and party root objects. It then binds the first
 * pilot with its first user attached. Load errors appear as an alert. The parameterless
 * constructor only builds the UI.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using DalneRia.Models;

using static DalneRia.Models.Pilot;
using static DalneRia.Controllers.Pilot;
using static DalneRia.Models.User;
using static DalneRia.Models.Party;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PilotReadOnly : ContentPage
    {
        public Models.Pilot pilot;
        public User user;
        public Party party;
        public PilotRootObject pilotList;
        public UserRootObject userList;
        public PartyRootObject partyList;

        public enum EnumPartyType : int
        {
            ePilot = 1,
            ePlane = 2,
            eMechanic = 3,
            eSystemUser = 4,
            eKioskUser = 5,
            eFrontDeskUser = 6,
            eCustomer = 7,
            eSquadron = 8,
            eFrontDeskUserLimited = 9,
            eComponent = 10,
            eManager = 11,
            eOrganization = 12
        }

        public enum EnumPermissions : int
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
            eReportMaintenance = 22
        }

        public PilotReadOnly()
        {
            InitializeComponent();
        }

        public PilotReadOnly(int id)
        {
            try
            {
                InitializeComponent();

                // A placeholder with IsBusy set gives the bindings a busy pilot until LoadData
                // replaces the context.
                BindingContext = new Models.Pilot() { IsBusy = true };

                // LoadData is async void and not awaited, so the constructor returns before data
                // arrives, and load exceptions are handled inside LoadData rather than by this
                // catch.
                LoadData(id);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async void LoadData(int id)
        {
            try
            {
                dynamic responseBody = await GetPilot(id, App.webUser.ID);

                if (responseBody != null)
                {
                    // Each root type takes its own array from the same response body.
                    pilotList = JsonConvert.DeserializeObject<PilotRootObject>(responseBody);

                    userList = JsonConvert.DeserializeObject<UserRootObject>(responseBody);

                    partyList = JsonConvert.DeserializeObject<PartyRootObject>(responseBody);

                    if (pilotList != null)
                    {
                        // Only element 0 of each list is used. An empty list or a null user or
                        // party root throws here and ends in the alert below.
                        pilot = pilotList.pilots[0];

                        user = userList.user[0];

                        party = partyList.party[0];

                        // Attaching the user lets the page bind user fields through the pilot,
                        // while party is only kept in its field.
                        pilot.User = user;

                        BindingContext = pilot;
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the busy placeholder stays bound.
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
