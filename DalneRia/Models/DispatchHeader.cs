/*
 * Models a dispatch header over a list of dispatch entries held in DispatchList, plus the aircraft
 * in SelectedResource. Meter readings are not stored here. Each read goes to
 * DispatchList.dispatches, taking begin hobbs and tach values from the first entry and the rest
 * from the last, and falls back to the resource's counters when the list is empty. Setters on
 * those properties write through to the last entry and do nothing on an empty list. PIC and SIC
 * duty times are raw strings exposed three ways: as stored, reparsed as a date string, and as an
 * hour-and-minute TimeSpan.
 */
using System;

namespace DalneRia.Models
{
    /// summary: pulls in instructor and resource and converts JSON to class
    public class DispatchHeader
    {
        /// summary: variables for csharp, json and maping
        private Resource selectedResource;
        Pilot selectedInstructor;
        Pilot selectedInstructor2;
        /// <summary>
        /// Must be assigned, with a non-null dispatches list, before any meter property below is
        /// used. Those getters and setters dereference it without a check, so an unset list throws
        /// NullReferenceException.
        /// </summary>
        private DispatchRootObject dispatchList;
        /// <summary>
        /// Raw dispatch date string, parsed only when DispatchDate is read.
        /// </summary>
        private string dispatchDate;
        /// <summary>
        /// Raw duty strings for PIC and SIC. None is parsed when assigned, so a bad value only
        /// throws later from the Date or Time properties built on it.
        /// </summary>
        private string picBeginDuty;
        private string picEndDuty;
        private string sicBeginDuty;
        private string sicEndDuty;

        /// summary: getter and setter for resource
        public Resource SelectedResource
        {
            get { return selectedResource; }
            set
            {
                // Compare-then-assign: reassigning the same value leaves the field untouched and
                // triggers nothing else. The meter properties read this field as their fallback
                // whenever DispatchList has no entries, so it must be non-null then.
                if (selectedResource != value)
                {
                    selectedResource = value;
                }
            }
        }

        /// summary: getter and setter for instructor
        public Pilot SelectedInstructor
        {
            get { return selectedInstructor; }
            set
            {
                // Same compare-then-assign pattern as SelectedResource; no meter or duty property
                // reads the instructor fields.
                if (selectedInstructor != value)
                {
                    selectedInstructor = value;
                }
            }
        }

        /// summary: getter and setter for instructor
        public Pilot SelectedInstructor2
        {
            get { return selectedInstructor2; }
            set
            {
                if (selectedInstructor2 != value)
                {
                    selectedInstructor2 = value;
                }
            }
        }


        /// <summary>
        /// Plain pass-through with no comparison. Replacing the list immediately changes what every
        /// meter property returns, since none of them keeps its own copy.
        /// </summary>
        public DispatchRootObject DispatchList
        {
            get { return dispatchList; }
            set
            {
                dispatchList = value;
            }
        }
        /// summary: properties to convert from JSON object to C# class
        public Customer Customer { get; set; }
        public Resource Plane { get; set; }
        public Schedule Schedule { get; set; }
        public Pilot Pilot { get; set; }
        public Party Party { get; set; }
        public long? ID { get; set; }
        public int? TotalRecordCount { get; set; }
        public long? CustomerID { get; set; }
        public long? PICID { get; set; }
        public long? SICID { get; set; }
        public long? PlaneID { get; set; }
        public long? CharterID { get; set; }
        public long? ScheduleID { get; set; }
        public long? TripID { get; set; }
        public long? MaxTripID { get; set; }
        public string DispatchDate
        {
            get
            {
                // Month, day and four-digit year from the raw string, dropping any time part;
                // parsing follows the current culture.
                if (dispatchDate != null)
                {
                    return Convert.ToDateTime(dispatchDate).ToString("MM/dd/yyyy");
                }
                else
                {
                    return "";
                }
            }
            set
            {
                dispatchDate = value;
            }
        }
        /// <summary>
        /// Returns the stored duty string unchanged, so whatever text was assigned comes back as
        /// is. The Date and Time variants below parse it instead and can throw where this one
        /// cannot.
        /// </summary>
        public string PICBeginDuty
        {
            get
            {
                if (picBeginDuty != null)
                {
                    //Picker hour + minute
                    return picBeginDuty;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                picBeginDuty = value;
            }
        }
      
        /// <summary>
        /// Parses the raw PIC begin duty and formats it with DateTime.ToString(), the current
        /// culture's general date and long time pattern, so the result can differ in layout from
        /// the input text. Returns an empty string when unset.
        /// </summary>
        public string PICBeginDutyDate
        {
            get
            {
                if (picBeginDuty != null)
                {
                    //Picker hour + minute
                    return Convert.ToDateTime(picBeginDuty).ToString();
                }
                else
                {
                    return "";
                }
            }

        }

        /// <summary>
        /// Keeps only hour and minute from the parsed value, dropping the date and seconds, so a
        /// stored time of 07:45:30 yields 07:45:00. Defaults to noon when unset, which cannot be
        /// told apart from a real 12:00 start.
        /// </summary>
        public TimeSpan PICBeginDutyTime
        {
            get
            {
                if (picBeginDuty != null)
                {
                    //Picker hour + minute
                    var d = Convert.ToDateTime(picBeginDuty);
                    return new TimeSpan(d.Hour, d.Minute, 0);
                }
                else
                {
                    return new TimeSpan(12, 0, 0);
                }
            }

        }

        public string PICEndDuty
        {
            get
            {
                if (picEndDuty != null)
                {
                    return picEndDuty;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                picEndDuty = value;
            }
        }
        /// <summary>
        /// Reparses the raw end duty into the culture's default date-and-time string, or returns an
        /// empty string when unset.
        /// </summary>
        public string PICEndDutyDate
        {
            get
            {
                if (picEndDuty != null)
                {
                    return Convert.ToDateTime(picEndDuty).ToString();
                }
                else
                {
                    return "";
                }
            }

        }


        /// <summary>
        /// Declared nullable but never returns null: an unset end duty yields noon, the same
        /// default as PICBeginDutyTime.
        /// </summary>
        public TimeSpan? PICEndDutyTime
        {
            get
            {
                if (picEndDuty != null)
                {
                    //Picker hour + minute
                    var d = Convert.ToDateTime(picEndDuty);
                    return new TimeSpan(d.Hour, d.Minute, 0);
                }
                else
                {
                    return new TimeSpan(12, 0, 0);
                }
            }

        }

        /// <summary>
        /// The SIC duty properties repeat the PIC logic over sicBeginDuty and sicEndDuty, with the
        /// same raw, reparsed and hour-minute forms and the same empty-string and noon defaults.
        /// </summary>
        public string SICBeginDuty
        {
            get
            {
                if (sicBeginDuty != null)
                {
                    //Picker hour + minute
                    return sicBeginDuty;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                sicBeginDuty = value;
            }
        }
        public string SICBeginDutyDate
        {
            get
            {
                if (sicBeginDuty != null)
                {
                    //Picker hour + minute
                    return Convert.ToDateTime(sicBeginDuty).ToString();
                }
                else
                {
                    return "";
                }
            }

        }

        public TimeSpan SICBeginDutyTime
        {
            get
            {
                if (sicBeginDuty != null)
                {
                    //Picker hour + minute
                    var d = Convert.ToDateTime(sicBeginDuty);
                    return new TimeSpan(d.Hour, d.Minute, 0);
                }
                else
                {
                    return new TimeSpan(12, 0, 0);
                }
            }

        }

        public string SICEndDuty
        {
            get
            {
                if (sicEndDuty != null)
                {
                    return sicEndDuty;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                sicEndDuty = value;
            }
        }
        public string SICEndDutyDate
        {
            get
            {
                if (sicEndDuty != null)
                {
                    return Convert.ToDateTime(sicEndDuty).ToString();
                }
                else
                {
                    return "";
                }
            }

        }

        public TimeSpan? SICEndDutyTime
        {
            get
            {
                if (sicEndDuty != null)
                {
                    //Picker hour + minute
                    var d = Convert.ToDateTime(sicEndDuty);
                    return new TimeSpan(d.Hour, d.Minute, 0);
                }
                else
                {
                    return new TimeSpan(12, 0, 0);
                }
            }

        }
        /// <summary>
        /// Header begin hobbs is the first entry's BeginHobbs, taken in list order. With an empty
        /// list, the resource's CurrentHobbs is converted with Convert.ToDecimal instead.
        /// </summary>
        public decimal? BeginHobbs
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    return dispatchList.dispatches[0].BeginHobbs;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.CurrentHobbs);
                }

            }
        }

        /// <summary>
        /// End hobbs is the last entry at index Count - 1, so three entries read index 2. With no
        /// entries it returns the same CurrentHobbs as BeginHobbs, making the header's hobbs span
        /// zero.
        /// </summary>
        public decimal? EndHobbs
        {
            get
            {
                int count = 0;
                if (dispatchList.dispatches.Count > 0)
                {
                    count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].EndHobbs;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.CurrentHobbs);
                }
            }
        }

        /// <summary>
        /// Tach1 follows the hobbs rule: first entry for begin, last entry for end, and the
        /// resource's Tach1 for both when the list is empty.
        /// </summary>
        public decimal? BeginTach1
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    return dispatchList.dispatches[0].BeginTach1;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.Tach1);
                }
            }
        }

        public decimal? EndTach1
        {
            get
            {
                int count = 0;
                if (dispatchList.dispatches.Count > 0)
                {
                    count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].EndTach1;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.Tach1);
                }
            }
        }

        /// <summary>
        /// Tach2 uses the same first and last rule, falling back to the resource's Tach2 for both
        /// ends.
        /// </summary>
        public decimal? BeginTach2
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    return dispatchList.dispatches[0].BeginTach2;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.Tach2);
                }
            }
        }

        public decimal? EndTach2
        {
            get
            {
                int count = 0;
                if (dispatchList.dispatches.Count > 0)
                {
                    count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].EndTach2;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.Tach2);
                }
            }
        }

        /// <summary>
        /// Reads and writes the last entry only. An empty list reads 0, and the setter discards the
        /// value because there is no entry to write to.
        /// </summary>
        public int? Landings
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].Landings;
                }
                else
                {
                    return 0;
                }

            }
            set
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    dispatchList.dispatches[count].Landings = value;

                }
            }
        }

        /// <summary>
        /// Unlike BeginHobbs, begin landings comes from the last entry, not the first, so with
        /// several entries it is the final entry's starting count. An empty list falls back to the
        /// resource's Landings converted to int.
        /// </summary>
        public int? BeginLandings
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].BeginLandings;
                }
                else
                {
                    return Convert.ToInt32(selectedResource.Landings);
                }

            }
            set
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    dispatchList.dispatches[count].BeginLandings = value;
                }
            }
        }

        /// <summary>
        /// Derived as BeginLandings plus the last entry's Landings, so 120 and 3 give 123. Adding
        /// nullable ints gives null when either part is null. With an empty list it returns the
        /// resource count, the same value BeginLandings returns then.
        /// </summary>
        public int? EndLandings
        {
            get
            {
                int count = 0;
                if (dispatchList.dispatches.Count > 0)
                {
                    count = dispatchList.dispatches.Count - 1;
                    return BeginLandings + dispatchList.dispatches[count].Landings;
                }
                else
                {
                    return Convert.ToInt32(selectedResource.Landings);
                }
            }
        }

        /// <summary>
        /// Same last-entry rule as Landings: 0 when the list is empty, and a discarded write in
        /// that case.
        /// </summary>
        public int? Cycles
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].Cycles;
                }
                else
                {
                    return 0;
                }

            }
            set
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    dispatchList.dispatches[count].Cycles = value;
                }
            }
        }

        /// <summary>
        /// Read from the last entry like BeginLandings, falling back to the resource's Cycles when
        /// the list is empty.
        /// </summary>
        public int? BeginCycles
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].BeginCycles;
                }
                else
                {
                    return Convert.ToInt32(selectedResource.Cycles);
                }

            }
            set
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    dispatchList.dispatches[count].BeginCycles = value;
                }
            }
        }

        /// <summary>
        /// Same sum as EndLandings, but the int? result is widened to decimal?, so BeginCycles 500
        /// and Cycles 2 return 502.
        /// </summary>
        public decimal? EndCycles
        {
            get
            {
                int count = 0;
                if (dispatchList.dispatches.Count > 0)
                {
                    count = dispatchList.dispatches.Count - 1;
                    return BeginCycles + dispatchList.dispatches[count].Cycles;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.Cycles);
                }
            }
        }

        /// <summary>
        /// Second cycle counter with the same last-entry, zero-on-empty behaviour as Cycles.
        /// </summary>
        public int? Cycles2
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].Cycles2;
                }
                else
                {
                    return 0;
                }

            }
            set
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    dispatchList.dispatches[count].Cycles2 = value;
                }
            }
        }

        /// <summary>
        /// Begins from the last entry's BeginCycles2, or the resource's Cycles2 when the list is
        /// empty.
        /// </summary>
        public int? BeginCycles2
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].BeginCycles2;
                }
                else
                {
                    return Convert.ToInt32(selectedResource.Cycles2);
                }

            }
            set
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    dispatchList.dispatches[count].BeginCycles2 = value;
                }
            }
        }

        /// <summary>
        /// BeginCycles2 plus the last entry's Cycles2, widened to decimal?; null when either part
        /// is null.
        /// </summary>
        public decimal? EndCycles2
        {
            get
            {
                int count = 0;
                if (dispatchList.dispatches.Count > 0)
                {
                    count = dispatchList.dispatches.Count - 1;
                    return BeginCycles2 + dispatchList.dispatches[count].Cycles2;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.Cycles2);
                }
            }
        }

        /// <summary>
        /// Begin APU also reads the last entry, not the first. When the list is empty, BeginAPU and
        /// EndAPU both return CurrentAPU, so their difference is zero.
        /// </summary>
        public decimal? BeginAPU
        {
            get
            {
                int count = 0;
                if (dispatchList.dispatches.Count > 0)
                {
                    count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].BeginAPU;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.CurrentAPU);
                }

            }
            set
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    dispatchList.dispatches[count].BeginAPU = value;
                }
            }
        }

        /// <summary>
        /// Last entry's EndAPU; the setter writes only when an entry exists.
        /// </summary>
        public decimal? EndAPU
        {
            get
            {
                int count = 0;
                if (dispatchList.dispatches.Count > 0)
                {
                    count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].EndAPU;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.CurrentAPU);
                }

            }
            set
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    dispatchList.dispatches[count].EndAPU = value;
                }
            }
        }

        /// <summary>
        /// APU cycle count for the last entry, 0 on an empty list, with the setter dropping values
        /// in that case.
        /// </summary>
        public int? APUCycles
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].APUCycles;
                }
                else
                {
                    return 0;
                }

            }
            set
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    dispatchList.dispatches[count].APUCycles = value;
                }
            }
        }

        /// <summary>
        /// Begin APU cycles from the last entry, or the resource's APUCycles converted to int when
        /// empty.
        /// </summary>
        public int? BeginAPUCycles
        {
            get
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    return dispatchList.dispatches[count].BeginAPUCycles;
                }
                else
                {
                    return Convert.ToInt32(selectedResource.APUCycles);
                }

            }
            set
            {
                if (dispatchList.dispatches.Count > 0)
                {
                    int count = dispatchList.dispatches.Count - 1;
                    dispatchList.dispatches[count].BeginAPUCycles = value;
                }
            }
        }

        /// <summary>
        /// BeginAPUCycles plus the last entry's APUCycles, so 40 and 1 give 41 as a decimal; an
        /// empty list returns the resource's APUCycles.
        /// </summary>
        public decimal? EndAPUCycles
        {
            get
            {
                int count = 0;
                if (dispatchList.dispatches.Count > 0)
                {
                    count = dispatchList.dispatches.Count - 1;
                    return BeginAPUCycles + dispatchList.dispatches[count].APUCycles;
                }
                else
                {
                    return Convert.ToDecimal(selectedResource.APUCycles);
                }
            }
        }

        public short? Closed { get; set; }
        public int? InsertPartyID { get; set; }
        public int? UpdatePartyID { get; set; }
        public string InsertDateTime { get; set; }
        public string UpdateDateTime { get; set; }
        public string CustomerDisplayName { get; set; }
        public string PICName { get; set; }
        public string SICName { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string TailNumber { get; set; }
        public string PlaneDescription
        {
            // The char literals concatenate as text because TailNumber is a string, so this gives
            // the same result as the string-separated version in Dispatch, with null parts
            // becoming empty.
            get { return TailNumber + ' ' + Make + ' ' + Model; }
        }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public string ListIconAircraft { get; set; }
        public string ListIconPIC { get; set; }
        public string ListIconSIC { get; set; }
        public bool IsBusy { get; set; }

        public bool IsDirty { get; set; }
        public string WebUserID { get; set; }

    }
}
