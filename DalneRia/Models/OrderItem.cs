/*
 * Maps order line items under the "OrderItem" JSON key. Each item holds pricing, tax and squawk
 * details along with the pilot, instructor and plane it refers to. Values are stored exactly as
 * supplied, and no property computes anything.
 */
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class OrderItemRootObject
    {
        [Newtonsoft.Json.JsonProperty("OrderItem")]
        public List<OrderItem> orderItems { set; get; }
    }
    public class OrderItem
    {
        public long? ID { get; set; }
        public long? OrderItemTypeID { get; set; }
        public int? OrderItemCategoryID { get; set; }
        public string OrderItemTypeDescription { get; set; }
        public string SquawkDescription { get; set; }
        public string SquawkResolution { get; set; }
        public long? OrderedItemPartyID { get; set; }
        public long? DispatchID { get; set; }
        public int? SquawkID { get; set; }
        public long? OrderID { get; set; }
        public string ItemDescription { get; set; }
        public decimal? UnitPrice { get; set; }
        public decimal? NumberOfUnits { get; set; }
        public decimal? PlaneRate { get; set; }
        public decimal? PlaneBlockRate { get; set; }
        public decimal? Tax { get; set; }
        public decimal? TaxRate { get; set; }
        public long? TaxID { get; set; }
        /// <summary>
        /// Total and CalculatedTotal are both plain stored amounts; neither is derived here from
        /// UnitPrice, NumberOfUnits or Tax.
        /// </summary>
        public decimal? Total { get; set; }
        public decimal? CalculatedTotal { get; set; }
        public string Plane { get; set; }
        public string PilotName { get; set; }
        public string InstructorName { get; set; }
        public long? InstructorPartyID { get; set; }
        public long? PlanePartyID { get; set; }
        /// <summary>
        /// This is non-nullable unlike its neighbours, so an item whose JSON lacks TransTypeID
        /// reads 0.
        /// </summary>
        public short TransTypeID { get; set; }
        public decimal? LeaseBackRate { get; set; }
        public int? PlaneAccountID { get; set; }
        /// <summary>
        /// GetTotal and GetTaxTotal are ordinary settable properties filled from JSON, not
        /// calculations.
        /// </summary>
        public decimal? GetTotal { get; set; }
        public decimal? GetTaxTotal { get; set; }
    }
}
