/*
 * Maps a pilot logbook entry between JSON and C#. LogbookRootObject holds the list found under the
 * "Logbook" key, and each Logbook carries ids, aircraft and route text, landing counts and decimal
 * time columns. Nearly every value-type property is nullable, so a field missing from the JSON
 * stays null rather than becoming zero or false. LogDate is the only property with logic: it
 * reformats its stored text each time it is read.
 */
using System;
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class LogbookRootObject
    {
        /// <summary>
        /// The attribute makes serialization write the key as "Logbook" rather than the lowercase
        /// property name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Logbook")]
        public List<Logbook> logbooks { set; get; }
    }
    /// <summary>
    /// Logbook item used for json and csharp mapping
    /// </summary>
    public class Logbook
    {
        /// <summary>
        /// Raw date text as assigned by deserialization or a caller; only the LogDate getter parses
        /// it.
        /// </summary>
        private string logDate;
        
       

        public Pilot Pilot { get; set; }
        public string WebUserID { get; set; }
        private bool isRefreshing;
        public bool IsRefreshing {
            get { return isRefreshing; }
            set{ isRefreshing = value; }
        }
        public long? ID { get; set; }
        public int? PilotID { get; set; }
        public string PilotName { get; set; }
        public int? InstructorID { get; set; }
        public bool? FFSynced { get; set; }
        /// <summary>
        /// Reading parses the stored text with Convert.ToDateTime under the current culture and
        /// returns ToShortDateString, so a stored time of day is dropped and the format follows the
        /// culture. Null returns "" instead of throwing. Text is not parsed when assigned, so an
        /// empty or unparseable value throws only when read. Serializing also reads through this
        /// getter, so the output carries the short form, not the original text.
        /// </summary>
        public string LogDate {
            get{ 
                if (logDate != null) {
                    return Convert.ToDateTime(logDate).ToShortDateString();
                } else {
                    return "";
                }
            }
            set{ logDate = value; }
        }
        public string AircraftMakeModel { get; set; }
        public string AircraftIdentifier { get; set; }
        public string InstructorName { get; set; }
        public string TailNumber { get; set; }
        public string DepartureFrom { get; set; }
        public string DepartureTo { get; set; }
        public string Comments { get;  set; }


        /// <summary>
        /// landings
        /// </summary>
        public short? NumOfApproaches { get; set; }
        public short? NumOfNonPrecApproaches { get; set; }
        public short? NumOfDayLandings { get; set; }
        public short? NumOfNightLandings { get; set; }
        /// <summary>
        /// end landings
        /// </summary>

        public decimal? AircraftOther { get; set; }
        public decimal? AircraftSEL { get; set; }
        public decimal? AircraftMEL { get; set; }
        public decimal? HelicopterRecip { get; set; }
        public decimal? HelicopterTurbine { get; set; }
        public decimal? CrossCountry { get; set; }
        public decimal? Day { get; set; }
        public decimal? Night { get; set; }
        public decimal? ActualInstrument { get; set; }
        public decimal? SimulatedInstrument { get; set; }
        public decimal? Simulator { get; set; }
        public decimal? SoloSimulator { get; set; }
        public decimal? DualReceived { get; set; }
        public decimal? SoloTime { get; set; }
        public decimal? BriefTime { get; set; }
        public decimal? PilotInCommand { get; set; }
        public decimal? SecondInCommand { get; set; }
        public decimal? OtherTime { get; set; }
        public decimal? DualGivenSEL { get; set; }
        public decimal? DualGivenMEL { get; set; }
        public decimal? DualGivenHeliRecip { get; set; }
        public decimal? DualGivenHeliTurbine { get; set; }
        public decimal? TotalTime { get; set; }

        public int? PartyID { get; set; }
        /// <summary>
        /// These dates stay raw strings, unlike LogDate, and are returned exactly as set with no
        /// parsing or formatting.
        /// </summary>
        public string EnrolledDate { get; set; }
        public string CompletedDate { get; set; }
        public string DroppedDate { get; set; }
        public int? ScheduleID { get; set; }
        public int? DispatchID { get; set; }
        public int? CharterID { get; set; }
        public decimal? DutyTime { get; set; }

        public decimal? HighPerf { get; set; }
        public decimal? Complex { get; set; }

        public int? InstructorUpdated { get; set; }
        public int? InstructorUpdatedPartyID { get; set; }
        public string InsertDateTime { get; set; }
        public string UpdateDateTime { get; set; }
        public long? InsertPartyID { get; set; }
        public long? UpdatePartyID { get; set; }
        public int? InstructorUpdatesNeeded { get; set; }
        public decimal? DualReceivedAvg {get;set;}
        public string ListIconAircraft { get; set; }
        public string ListIconInstructor { get; set; }

        /// <summary>
        /// Because this is nullable, an entry whose JSON lacks IsBusy reads null rather than false.
        /// </summary>
        public bool? IsBusy { get; set; }
    }
}
