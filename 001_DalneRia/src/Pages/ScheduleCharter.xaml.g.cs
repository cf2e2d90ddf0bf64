namespace DalneRia.Pages
{
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class ScheduleCharter : Xamarin.Forms.ContentPage
    {
        
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ScheduleCharter));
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
        
        private Xamarin.Forms.DataTemplate CreateCustomerItemTemplate() {
            return new Xamarin.Forms.DataTemplate(() => {
                Xamarin.Forms.ImageCell cell = new Xamarin.Forms.ImageCell();
                cell.ImageSource = "";
                cell.SetBinding(Xamarin.Forms.TextCell.TextProperty, "DisplayName");
                cell.TextColor = Xamarin.Forms.Color.Blue;
                return cell;
            });
        }
        
        public class RootObject
        {
            
            [Newtonsoft.Json.JsonPropertyAttribute("Table")]
            public List<DalneRia.Models.Customer> customers { get; set; }
        }
    }
}
