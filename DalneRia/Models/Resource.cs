/*
 * Maps aircraft records from JSON through Json.NET attributes. ResourceRootObject takes the list
 * under the "Plane" key, and each Resource keeps its values as raw strings, parsed only in a few
 * computed getters. FullDescription and MakeModel share one backing field and build text from
 * TailNumber, Make and Model when ID converts to a positive integer. The eight date properties
 * store the raw text and reformat it on every read, so a read depends on the current culture and
 * can throw. ResourceImage is derived from ID alone and ignores writes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalneRia.Models
{
    /// <summary>
    /// Matches the JSON envelope; if the "Plane" key is missing, resources stays null instead of
    /// becoming an empty list.
    /// </summary>
    public class ResourceRootObject
    {
        [JsonProperty("Plane")]
        public List<Resource> resources { get; set; }
    }

    public class Resource
    {

        /// <summary>
        /// Has no JsonProperty attribute, so under Json.NET's default member handling it is still
        /// read and written, under its own name.
        /// </summary>
        public bool IsBusy { get; set; }
        [JsonProperty("ID")]
        public string ID { get; set; }

        [JsonProperty("PartyID")]
        public string PartyID { get; set; }


        [JsonProperty("Make")]
        public string Make { get; set; }

        [JsonProperty("Model")]
        public string Model { get; set; }

        [JsonProperty("TailNumber")]
        public string TailNumber { get; set; }

        /// <summary>
        /// Backing store shared by FullDescription and MakeModel; each of their setters writes
        /// here, and each getter returns it only when ID is not positive.
        /// </summary>
        string fullDescription;

        [JsonProperty("FullDescription")]
        public string FullDescription
        {
            get
            {
                // Convert.ToInt32 turns a null ID into 0, which takes the fallback branch, while
                // non-numeric text throws FormatException on every read. For example, ID "7" with
                // TailNumber "A", Make "B" and Model "C" gives "A B C". Serialization goes through
                // this getter too, so the composed text is what gets written out.
                if (Convert.ToInt32(this.ID) > 0)
                    return this.TailNumber + " " + this.Make + " " + this.Model;
                else
                    return fullDescription;
            }
            set
            {
                // The stored value is only visible while ID is not positive, and the MakeModel
                // setter can overwrite it later.
                fullDescription = value;
            }
        }

        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET maps it under its own name. It uses the same
        /// ID test but leaves out TailNumber, so the example above gives "B C". Otherwise it
        /// returns the same stored text as FullDescription.
        /// </summary>
        public string MakeModel
        {
            get
            {
                if (Convert.ToInt32(this.ID) > 0)
                    return this.Make + " " + this.Model;
                else
                    return fullDescription;
            }
            set
            {
                // Writes the field that FullDescription also uses. If the JSON carries both keys,
                // the value set last is the one both getters fall back to.
                fullDescription = value;
            }
        }

        [JsonProperty("AircraftIdentifier")]
        public string AircraftIdentifier { get; set; }

        [JsonProperty("Equipment")]
        public string Equipment { get; set; }

        [JsonProperty("Year")]
        public string Year { get; set; }

        [JsonProperty("SerialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty("Notes")]
        public string Notes { get; set; }

        [JsonProperty("FuelCapacity")]
        public string FuelCapacity { get; set; }

        /// <summary>
        /// This field and the two after it are nullable, so a JSON null or a missing key leaves
        /// null, which stays distinct from an explicit 0.
        /// </summary>
        [JsonProperty("ScheduleAccessTypeID")]
        public int? ScheduleAccessTypeID { get; set; }

        [JsonProperty("Squawks")]
        public int? Squawks { get; set; }

        [JsonProperty("SquawksCount")]
        public int? SquawksCount { get; set; }

        [JsonProperty("Rate")]
        public string Rate { get; set; }

        [JsonProperty("BlockRate")]
        public string BlockRate { get; set; }

        [JsonProperty("MaxGrossWeight")]
        public string MaxGrossWeight { get; set; }

        [JsonProperty("BasicEmptyWeight")]
        public string BasicEmptyWeight { get; set; }

        [JsonProperty("Moment")]
        public string Moment { get; set; }

        [JsonProperty("UsefulLoad")]
        public string UsefulLoad { get; set; }

        [JsonProperty("Payload")]
        public string Payload { get; set; }

        /// <summary>
        /// Twelve string fields follow, with suffixes in steps of 30 from 030 to 360. They are
        /// stored as text exactly as received.
        /// </summary>
        [JsonProperty("CD030")]
        public string CD030 { get; set; }

        [JsonProperty("CD060")]
        public string CD060 { get; set; }

        [JsonProperty("CD090")]
        public string CD090 { get; set; }

        [JsonProperty("CD120")]
        public string CD120 { get; set; }

        [JsonProperty("CD150")]
        public string CD150 { get; set; }

        [JsonProperty("CD180")]
        public string CD180 { get; set; }

        [JsonProperty("CD210")]
        public string CD210 { get; set; }

        [JsonProperty("CD240")]
        public string CD240 { get; set; }

        [JsonProperty("CD270")]
        public string CD270 { get; set; }

        [JsonProperty("CD300")]
        public string CD300 { get; set; }

        [JsonProperty("CD330")]
        public string CD330 { get; set; }

        [JsonProperty("CD360")]
        public string CD360 { get; set; }

        /// <summary>
        /// This field and the V-prefixed fields below are kept as raw text; nothing in this class
        /// converts or range-checks them.
        /// </summary>
        [JsonProperty("SpeedDesignation")]
        public string SpeedDesignation { get; set; }

        [JsonProperty("Vr")]
        public string Vr { get; set; }

        [JsonProperty("Vs1")]
        public string Vs1 { get; set; }

        [JsonProperty("Vx")]
        public string Vx { get; set; }

        [JsonProperty("Vs0")]
        public string Vs0 { get; set; }

        [JsonProperty("Vy")]
        public string Vy { get; set; }

        [JsonProperty("Vle")]
        public string Vle { get; set; }

        [JsonProperty("Va")]
        public string Va { get; set; }

        [JsonProperty("Vlo")]
        public string Vlo { get; set; }

        [JsonProperty("Vfe")]
        public string Vfe { get; set; }

        [JsonProperty("Vmc")]
        public string Vmc { get; set; }

        [JsonProperty("Vno")]
        public string Vno { get; set; }

        [JsonProperty("Vxse")]
        public string Vxse { get; set; }

        [JsonProperty("Vne")]
        public string Vne { get; set; }

        [JsonProperty("Vyse")]
        public string Vyse { get; set; }


        [JsonProperty("MaintenanceTrigger")]
        public string MaintenanceTrigger { get; set; }

        /// <summary>
        /// The time and count readings from here through Hour25InspectHobbs are strings as well, so
        /// a caller must parse them before doing any arithmetic.
        /// </summary>
        [JsonProperty("AirframeTotalTime")]
        public string AirframeTotalTime { get; set; }

        [JsonProperty("CurrentHobbs")]
        public string CurrentHobbs { get; set; }

        [JsonProperty("Tach1")]
        public string Tach1 { get; set; }

        [JsonProperty("Tach2")]
        public string Tach2 { get; set; }

        [JsonProperty("Landings")]
        public string Landings { get; set; }

        [JsonProperty("Cycles")]
        public string Cycles { get; set; }

        [JsonProperty("Cycles2")]
        public string Cycles2 { get; set; }


        [JsonProperty("CurrentAPU")]
        public string CurrentAPU { get; set; }


        [JsonProperty("APUCycles")]
        public string APUCycles { get; set; }


        [JsonProperty("Hour100InspectHobbs")]
        public string Hour100InspectHobbs { get; set; }

        [JsonProperty("Hour50InspectHobbs")]
        public string Hour50InspectHobbs { get; set; }

        [JsonProperty("Hour25InspectHobbs")]
        public string Hour25InspectHobbs { get; set; }

        #region Dates
        /// <summary>
        /// Each of the eight date properties in this region follows the same pattern: the setter
        /// keeps the raw JSON text and the getter reformats it on read.
        /// </summary>
        string strLastAnnualDate;
        [JsonProperty("LastAnnualDate")]
        public string LastAnnualDate
        {
            get
            {
                // Null gives an empty string. Any other value is parsed by Convert.ToDateTime and
                // formatted by ToShortDateString, both in the current culture, so the time part is
                // dropped. Text that does not parse throws FormatException on read, not when it is
                // assigned.
                if (strLastAnnualDate != null)
                    return Convert.ToDateTime(strLastAnnualDate).ToShortDateString();
                else
                    return "";
            }
            set
            {
                // Json.NET serializes through the getter, so the output carries the reformatted
                // short date rather than the original text, and a round trip loses the time.
                strLastAnnualDate = value;
            }
        }

        string strPitotStaticDate;
        [JsonProperty("PitotStaticDate")]
        public string PitotStaticDate
        {
            get
            {
                if (strPitotStaticDate != null)
                    return Convert.ToDateTime(strPitotStaticDate).ToShortDateString();
                else
                    return "";
            }
            set
            {
                strPitotStaticDate = value;
            }
        }


        string strRegistrationDate;
        [JsonProperty("RegistrationDate")]
        public string RegistrationDate
        {
            get
            {
                if (strRegistrationDate != null)
                    return Convert.ToDateTime(strRegistrationDate).ToShortDateString();
                else
                    return "";
            }
            set
            {
                strRegistrationDate = value;
            }
        }

        string strELTDate;
        [JsonProperty("ELTDate")]
        public string ELTDate
        {
            get
            {
                if (strELTDate != null)
                    return Convert.ToDateTime(strELTDate).ToShortDateString();
                else
                    return "";
            }
            set
            {
                strELTDate = value;
            }
        }


        string strTransponderDate;
        [JsonProperty("TransponderDate")]
        public string TransponderDate
        {
            get
            {
                if (strTransponderDate != null)
                    return Convert.ToDateTime(strTransponderDate).ToShortDateString();
                else
                    return "";
            }
            set
            {
                strTransponderDate = value;
            }
        }

        string strEltBatteryDate;
        [JsonProperty("EltBatteryDate")]
        public string EltBatteryDate
        {
            get
            {
                if (strEltBatteryDate != null)
                    return Convert.ToDateTime(strEltBatteryDate).ToShortDateString();
                else
                    return "";
            }
            set
            {
                strEltBatteryDate = value;
            }
        }


        string strGPSDate;
        [JsonProperty("GPSDate")]
        public string GPSDate
        {
            get
            {
                if (strGPSDate != null)
                    return Convert.ToDateTime(strGPSDate).ToShortDateString();
                else
                    return "";
            }
            set
            {
                strGPSDate = value;
            }
        }

        string strVORChkDate;
        [JsonProperty("VORChkDate")]
        public string VORChkDate
        {
            get
            {
                if (strVORChkDate != null)
                    return Convert.ToDateTime(strVORChkDate).ToShortDateString();
                else
                    return "";
            }
            set
            {
                strVORChkDate = value;
            }
        }

        #endregion

        public string ResourceImage
        {
            get
            {
                // Built from ID alone with a fixed base address and a "-1.jpg" suffix; a null ID
                // leaves the suffix straight after the final slash.
                return @"https://www.flightapp.example/mobileapi/aircraft/" + this.ID + "-1.jpg";
            }
            // The setter discards its value, so a "ResourceImage" key in the JSON has no effect.
            set
            {
            }
        }

        /// <summary>
        /// Has no attribute, so it maps under its own name; a missing key leaves it at 0.
        /// </summary>
        public short CurrencyDays { get; set; }
    }


}
