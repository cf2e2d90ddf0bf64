namespace DalneRia.Pages
{
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class ScheduleCharter : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Named lbl but declared as a StackLayout, so it holds child views rather than text.
        /// </summary>
        private Xamarin.Forms.StackLayout lblMessage;
        private Xamarin.Forms.ScrollView svSchedule;
        private Xamarin.Forms.Grid GridCustomer;
        private Xamarin.Forms.Label lblCustomer;
        private Xamarin.Forms.Entry txtSearch;
        private Xamarin.Forms.ListView listCustomers;
        private Xamarin.Forms.DatePicker dpStartDate;
        private Xamarin.Forms.DatePicker dpEndDate;
        private Xamarin.Forms.Label lblAircraft;
        private Xamarin.Forms.Grid grdAircraft;
        private Xamarin.Forms.Picker lstAircraft;
        private Xamarin.Forms.Image imgAircraft;
        private Xamarin.Forms.Picker ddlStartTime;
        private Xamarin.Forms.Picker ddlEndTime;
        private Xamarin.Forms.Label lblPIC;
        private Xamarin.Forms.Picker lstPilot1;
        private Xamarin.Forms.Image imgPilot1;
        private Xamarin.Forms.Picker lstPilot2;
        private Xamarin.Forms.Image imgPilot2;
        private Xamarin.Forms.Picker ddlStartTime2;
        private Xamarin.Forms.Picker ddlEndTime2;
        private Xamarin.Forms.Picker ddlScheduleType;
        private Xamarin.Forms.Image imgScheduleType;
        private Xamarin.Forms.Entry EstDuration;
        private Xamarin.Forms.Label lblCancellationReason;
        private Xamarin.Forms.Picker ddlCancellationReason;
        private Xamarin.Forms.Image imgCancellationReason;
        private Xamarin.Forms.Button btnSave;
        private Xamarin.Forms.Button btnDispatch;
        private Xamarin.Forms.Button btnDelete;
        
        /// <summary>
        /// LoadFromXaml must run first, because it registers the x:Name entries that FindByName
        /// looks up; a name absent from the XAML leaves its field null. The code-built layout
        /// assigns these same fields instead.
        /// </summary>
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ScheduleCharter));
            // FindByName casts to the requested type, so an element whose XAML type differs throws
            // InvalidCastException here.
            lblMessage = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.StackLayout>(this, "lblMessage");
            svSchedule = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.ScrollView>(this, "svSchedule");
            GridCustomer = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Grid>(this, "GridCustomer");
            lblCustomer = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Label>(this, "lblCustomer");
            txtSearch = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Entry>(this, "txtSearch");
            listCustomers = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.ListView>(this, "listCustomers");
            dpStartDate = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.DatePicker>(this, "dpStartDate");
            dpEndDate = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.DatePicker>(this, "dpEndDate");
            lblAircraft = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Label>(this, "lblAircraft");
            grdAircraft = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Grid>(this, "grdAircraft");
            lstAircraft = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Picker>(this, "lstAircraft");
            imgAircraft = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Image>(this, "imgAircraft");
            ddlStartTime = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Picker>(this, "ddlStartTime");
            ddlEndTime = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Picker>(this, "ddlEndTime");
            lblPIC = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Label>(this, "lblPIC");
            lstPilot1 = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Picker>(this, "lstPilot1");
            imgPilot1 = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Image>(this, "imgPilot1");
            lstPilot2 = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Picker>(this, "lstPilot2");
            imgPilot2 = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Image>(this, "imgPilot2");
            ddlStartTime2 = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Picker>(this, "ddlStartTime2");
            ddlEndTime2 = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Picker>(this, "ddlEndTime2");
            ddlScheduleType = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Picker>(this, "ddlScheduleType");
            imgScheduleType = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Image>(this, "imgScheduleType");
            EstDuration = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Entry>(this, "EstDuration");
            lblCancellationReason = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Label>(this, "lblCancellationReason");
            ddlCancellationReason = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Picker>(this, "ddlCancellationReason");
            imgCancellationReason = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Image>(this, "imgCancellationReason");
            btnSave = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Button>(this, "btnSave");
            btnDispatch = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Button>(this, "btnDispatch");
            btnDelete = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Button>(this, "btnDelete");
        }
        
        /// <summary>
        /// Each customer row gets a new ImageCell. The Text binding works on it because ImageCell
        /// derives from TextCell. An item with no DisplayName property shows empty text, since a
        /// failed binding raises no error.
        /// </summary>
        private Xamarin.Forms.DataTemplate CreateCustomerItemTemplate() {
            return new Xamarin.Forms.DataTemplate(() => {
                Xamarin.Forms.ImageCell cell = new Xamarin.Forms.ImageCell();
                cell.ImageSource = "";
                cell.SetBinding(Xamarin.Forms.TextCell.TextProperty, "DisplayName");
                cell.TextColor = Xamarin.Forms.Color.Blue;
                return cell;
            });
        }
        
        /// <summary>
        /// Shape of the customer reply: a JSON object whose "Table" array fills customers. A reply
        /// without "Table" leaves customers null.
        /// </summary>
        public class RootObject
        {
            
            [Newtonsoft.Json.JsonPropertyAttribute("Table")]
            public List<DalneRia.Models.Customer> customers { get; set; }
        }
    }
}
