using Newtonsoft.Json;
using DalneRia.Controllers;
using DalneRia.Models;
using System;
using System.Linq;

namespace DalneRia.Classes
{
    public class Utility
    {
        /// <summary>
        /// Validates if string is numeric value.
        /// </summary>
        /// <param name="val">value to check.</param>
        /// <returns>Return true if value is numeric.</returns>
        public static bool IsNumeric(string val)
        {
            // A null, empty or unparsable string returns false; parsing follows the current
            // culture.
            Double result = 0;
            return Double.TryParse(val, out result);
        }

        /// <summary>
        /// Fetches the partys from service API.
        /// </summary>
        public async static void LoadPartys()
        {
            try
            {
                dynamic objSource;

                // Multi-location users get a location-scoped fetch that also takes LocationID;
                // other users are fetched by party alone.
                if (App.webUser.MultiLocation)
                {
                    objSource = await Controllers.Schedule.GetPartysByLocationID(App.webUser.LocationID.ToString(), App.webUser.PartyID.ToString(), App.webUser.ID);
                }
                else
                {
                    objSource = await Controllers.Schedule.GetPartys(App.webUser.PartyID.ToString(), App.webUser.ID);
                }

                // A null result leaves the previous lists and IsPartysLoaded unchanged.
                if (objSource != null)
                {
                    // The same JSON payload is deserialized four times, and each root type picks
                    // out its own part.
                    App.pilotList = JsonConvert.DeserializeObject<PilotRootObject>(objSource);

                    App.resourceList = JsonConvert.DeserializeObject<ResourceRootObject>(objSource);

                    App.scheduleFunctionList = JsonConvert.DeserializeObject<ScheduleFunctionRootObject>(objSource);

                    // Two fixed entries with IDs -2 and -1 are appended to the list from the
                    // payload. If scheduleFunctions is null, this throws and the catch clears the
                    // flag.
                    App.scheduleFunctionList.scheduleFunctions.Add(new ScheduleFunction() { ID = -2, Description = "Maintenance" });
                    App.scheduleFunctionList.scheduleFunctions.Add(new ScheduleFunction() { ID = -1, Description = "Staff Meeting" });

                    App.cancellationList = JsonConvert.DeserializeObject<CancellationRootObject>(objSource);
                    // Set only after all four lists are assigned; any failure above clears it.
                    App.IsPartysLoaded = true;
                }
            }
            catch(Exception)
            {
                // Lists partly replaced, or left from an earlier sign-on, are not used as loaded.
                App.IsPartysLoaded = false;
            }
        }
    }
}
