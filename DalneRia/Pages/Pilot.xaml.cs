/*
 * Shows and edits one pilot's profile. A constructor builds the form, hides the license, ratings
 * and date sections for resource-type apps, then starts an asynchronous load of the pilot record
 * by ID. The loaded JSON fills the pilot, user and party fields and becomes the binding context.
 * It also sets the license and medical pickers, then calls SecureForm, which locks or hides
 * controls based on the current web user's permissions and settings, or rejects the page. Saving
 * checks the required text boxes, maps the picker text back to numeric keys and sends the pilot
 * record to the controller.
 */
using System;
using System.Linq;
using System.Dynamic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalneRia.Controllers;
using DalneRia.Models;
using Newtonsoft.Json;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pilot : ContentPage
    {
        /// <summary>
        /// pilot, user and party stay null until LoadData finishes; the journal tap checks pilot
        /// before using it, and SecureForm is only called after all three are set.
        /// </summary>
        public Models.Pilot pilot;
        public Models.User user;
        public Models.Party party;

        /// <summary>
        /// Wrappers deserialized from the same response; the first element of each one's array
        /// becomes the matching field above.
        /// </summary>
        public PilotRootObject pilotList;
        public UserRootObject userList;
        public PartyRootObject partyList;

        /// <summary>
        /// Opens the current web user's own profile, using App.webUser.PilotID as the record ID;
        /// unlike the other constructor, it attaches no journal tap handler.
        /// </summary>
        public Pilot()
        {
            try{                InitializeComponent();

                // A placeholder record with IsBusy set is bound until LoadData replaces it with
                // the loaded pilot.
                BindingContext = new Models.Pilot { IsBusy = true };
                btnSave.Clicked += btnSave_Clicked;

                // LoadForm depends only on the app type, so it can run before the data arrives;
                // LoadData returns at its first await, so the constructor finishes while the
                // record is still loading.
                LoadForm();
                LoadData((int)App.webUser.PilotID); // default for edit my profile
            }
            catch (Exception err)
            {
                throw err;
            }

        }

        /// <summary>
        /// Opens the pilot record with the given ID and also wires the journal label to open that
        /// pilot's party log.
        /// </summary>
        public Pilot(int id)
        {
            try
            {
                InitializeComponent();

                // bind the page to this record
                BindingContext = new Models.Pilot { IsBusy = true };
                btnSave.Clicked += btnSave_Clicked;

                // Journal Link
                var linkGesture = new TapGestureRecognizer();
                // The tap uses pilot.PartyID, so a tap made before loading finishes does nothing.
                linkGesture.Tapped += (s, e) => {
                    LoadPartyLog();
                };

                lblJournalDetail.GestureRecognizers.Add(linkGesture);

                LoadForm();
                LoadData(id);
            }
            catch (Exception err)
            {
                throw err;
            }
        }


        /// <summary>
        /// Every required text box is checked, and each empty one adds its own error label; focus
        /// goes to the first failing field in form order. For example, with first name and password
        /// empty, the panel shows the heading plus two messages, focus lands on the first name, and
        /// false is returned.
        /// </summary>
        private bool IsValid()
        {
            bool isValid = true, isFocused = false;

            // reset message label
            lblMessage.Children.Clear();
            // The heading label is added on every call, but the panel is only made visible when a
            // check fails.
            lblMessage.Children.Add(new Label { Text = "Please Correct the Following Errors:", Style = (Style)Application.Current.Resources["labelError"] });

            // basic form validation
            if (txtFirstName.Text.Length == 0)
            {
                lblMessage.Children.Add(new Label { Text = "Invalid First Name", Style = (Style)Application.Current.Resources["labelError"] });
                isValid = false; isFocused = true;
                txtFirstName.Focus();
            }

            if (txtLastName.Text.Length == 0)
            {
                lblMessage.Children.Add(new Label { Text = "Invalid Last Name", Style = (Style)Application.Current.Resources["labelError"] });
                isValid = false;
                // Once an earlier field has taken focus, later failures only add their message and
                // leave focus where it is.
                if (!isFocused)
                {
                    isFocused = true;
                    txtLastName.Focus();
                }
            }

            if (txtSignOn.Text.Length == 0)
            {
                lblMessage.Children.Add(new Label { Text = "Invalid Sign On", Style = (Style)Application.Current.Resources["labelError"] });
                isValid = false;
                if (!isFocused)
                {
                    isFocused = true;
                    txtSignOn.Focus();
                }
            }

            if (txtPassword.Text.Length == 0)
            {
                lblMessage.Children.Add(new Label { Text = "Invalid Password", Style = (Style)Application.Current.Resources["labelError"] });
                isValid = false;
                if (!isFocused)
                {
                    isFocused = true;
                    txtPassword.Focus();
                }
            }

            if (!isValid)
            {
                lblMessage.IsVisible = true;
            }

            return isValid;
        }


        /// <summary>
        /// Needs the loaded pilot, since it compares pilot.ID and pilot.PilotRatingID with the web
        /// user's settings. It throws to reject the page only when the user has neither edit nor
        /// view permission, is not an instructor allowed to edit pilots, and is not viewing their
        /// own record; LoadData then shows the message and leaves the page.
        /// </summary>
        private void SecureForm()
        {
            var editSecurity = false;
            try
            {
                var partyTypeID = App.webUser.PartyTypeID;

                // editSecurity is true only for instructors when instructors may edit pilots; it
                // bypasses the access check, the license lock and the date locks, but not the save
                // lock below.
                if (App.webUser.Instructor == 1 && App.webUser.InstructorsCanEditPilots == 1)
                    editSecurity = true;

                // check for edit profile access
                // instructors must be able to view and edit pilot profiles
                if (!App.webUser.CheckPermission(Convert.ToInt16(Classes.enumPermissions.eEditPilot)) &&
                    !App.webUser.CheckPermission(Convert.ToInt16(Classes.enumPermissions.eViewPilot)) &&
                    !editSecurity &&
                    (App.webUser.PilotID != Convert.ToInt32(pilot.ID)))
                    throw new Exception("Unathorized Access...");


                // check for student / sport limited access to license data
                if (!App.webUser.CheckPermission(Convert.ToInt16(Classes.enumPermissions.eEditPilot)) &&
                    App.webUser.ValidateSolo != 0 &&
                    !editSecurity)
                {
                    // Ratings 2 through 8 keep the license fields editable, while null, 0, 1 and 9
                    // lock them. For example, rating 9 fails the greater-than-8 test and locks,
                    // while rating 2 stays open.
                    if (pilot.PilotRatingID == null || pilot.PilotRatingID <= 1 || pilot.PilotRatingID > 8)
                    {
                        // protect license fields
                        txtLicenseNumber.IsEnabled = false;
                        ddlLicenseType.SelectedIndex = 1; // Set "Student"
                        ddlLicenseType.IsEnabled = false;
                        txtSoloDate.IsEnabled = false;
                        txtATPDate.IsEnabled = false;
                        txtPrivateDate.IsEnabled = false;
                        txtSportDate.IsEnabled = false;
                        txtCommercialDate.IsEnabled = false;
                    }
                }


                // Protect tabular data
                // this properly only responds to self.
                if (!App.webUser.CheckPermission(Convert.ToInt16(Classes.enumPermissions.eEditPilot)) &&
                    (App.webUser.PilotID != Convert.ToInt32(pilot.ID)))
                {
                    // Save stays enabled only with edit permission or on the user's own record;
                    // editSecurity is not checked here, so an instructor without edit permission
                    // who views another pilot cannot save.
                    btnSave.IsEnabled = false;
                }


                // check for regular user; only Instructors and CSRs have full access.
                if (partyTypeID == (int)Classes.EnumPartyType.ePilot && !editSecurity)
                {
                    // protect tabular information from regular users
                    if (App.webUser.ValidateMedical == 1)
                    {
                        // Each of these locks follows its own webUser flag and applies only to
                        // pilot-type users without editSecurity.
                        txtMedicalDate.IsEnabled = false;
                        txtLastOnlineMedClassDate.IsEnabled = false;
                        ddlMedicalClass.IsEnabled = false;
                    }

                    if (App.webUser.ValidateBiAnnual == 1)
                        txtLastBiAnnualDate.IsEnabled = false;

                    if (App.webUser.ValidateAnnual == 1)
                        txtLastCustomAnnualDate.IsEnabled = false;

                    if (App.webUser.RequireAnnualInsurance == 1)
                        txtLastInsuranceDate.IsEnabled = false;

                    // all users get restricted from 14 CFR 61.56
                    txtLast141AnnualDate.IsEnabled = false;
                }


                // Journal is available to CSRs and Instructors
                if (!App.webUser.IsFrontDeskOrAbove() && App.webUser.Instructor != 1)
                    grdJournal.IsVisible = false;

            }
            catch (Exception err)
            {
                throw err;
            }
        }


        /// <summary>
        /// Hides the license, ratings and important-date sections when the app type is the resource
        /// type; otherwise the layout is left as declared.
        /// </summary>
        private void LoadForm()
        {
            // default to pilot layout
            // Flight school's do not require these fields
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource)
            {
                lblLicense.IsVisible = false;
                grdLicense.IsVisible = false;

                lblRatings.IsVisible = false;
                grdRatings.IsVisible = false;

                lblImportantDates.IsVisible = false;
                grdImportantDates.IsVisible = false;                    
            }
        }


        /// <summary>
        /// Does nothing until LoadData has set pilot; otherwise it pushes the journal page for the
        /// pilot's party ID without awaiting the navigation.
        /// </summary>
        private void LoadPartyLog()
        {
            if (pilot == null)
                return;
            PartyLog page = new PartyLog(Convert.ToInt32(pilot.PartyID));
            page.Title = "Journal";
            Navigation.PushAsync(page);
        }


        /// <summary>
        /// Fetches the record for the given ID on behalf of the current web user, binds it, sets
        /// the pickers from stored keys, and then applies SecureForm.
        /// </summary>
        private async void LoadData(int id)
        {
            try
            {
                // LoadData is async void, so an exception thrown here is not returned to the
                // constructor's try block; it is shown below, and the page is left.
                dynamic pilotData = await Controllers.Pilot.GetPilot(id, App.webUser.ID);
                // When the response is null, or the pilot wrapper deserializes to null, nothing is
                // bound and the placeholder context stays in place.
                if (pilotData != null)
                {
                    // deserialize the pilot data into their propper objects
                    pilotList = JsonConvert.DeserializeObject<PilotRootObject>(pilotData);
                    // The same response is deserialized into three wrapper types, each reading its
                    // own array from it.
                    userList = JsonConvert.DeserializeObject<UserRootObject>(pilotData);
                    partyList = JsonConvert.DeserializeObject<PartyRootObject>(pilotData);

                    // verify the return
                    if (pilotList != null)
                    {
                        // deference the values from the array
                        pilot = pilotList.pilots[0];
                        // Only the first element of each array is used; an empty array throws here
                        // and ends in the alert and pop below.
                        user = userList.user[0];
                        party = partyList.party[0];

                        // add the referenced values to inner properties for easy access
                        pilot.User = user;

                        // bind the pilot objects to the page
                        this.BindingContext = pilot;

                        // map the pilot rating key to the license picker
                        if(pilot.PilotRatingID != null)
                        {
                            // a very simple indexable method.
                            switch(pilot.PilotRatingID)
                            {
                                // Ratings not listed here, such as 5 to 7, leave the picker's
                                // selection unchanged; the save handler then maps whatever is
                                // selected.
                                case 0: ddlLicenseType.SelectedItem = "Select"; break;
                                case 1: ddlLicenseType.SelectedItem = "Student"; break;
                                case 9: ddlLicenseType.SelectedItem = "Student - Sport"; break;
                                case 2: ddlLicenseType.SelectedItem = "Private"; break;
                                case 3: ddlLicenseType.SelectedItem = "Commercial"; break;
                                case 4: ddlLicenseType.SelectedItem = "ATP"; break;
                                case 8: ddlLicenseType.SelectedItem = "Sport"; break;
                            }
                        }

                        // Medical Class Update 04/09/2021
                        switch (pilot.MedicalClass)
                        {
                            // Medical class values outside 0 to 4 leave the picker unchanged.
                            case 0: ddlMedicalClass.SelectedItem = "Select"; break;
                            case 1: ddlMedicalClass.SelectedItem = "1"; break;
                            case 2: ddlMedicalClass.SelectedItem = "2"; break;
                            case 3: ddlMedicalClass.SelectedItem = "3"; break;
                            case 4: ddlMedicalClass.SelectedItem = "Basic Med"; break;
                        }

                        // test for user validation and set form accordingly
                        SecureForm();
                    }
                }
            }
            catch (Exception err)
            {
                // Errors from the fetch, from deserialization or from SecureForm's access check
                // all end here: the message is shown, then the page is popped.
                await DisplayAlert("Error", err.Message, "OK");
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Does nothing beyond showing the error panel when IsValid fails; otherwise it writes the
        /// picker keys and current web user onto pilot and saves it.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // test current values
                if (IsValid())
                {
                    // map the picker selections back to their keys
                    var pilotRatings = 0;
                    var medClass = 0;
                    switch (ddlLicenseType.SelectedItem as string)
                    {
                        // Each case is the inverse of the load mapping, and a selection that
                        // matches no case, including no selection, keeps the key at 0. For
                        // example, "Student - Sport" is saved as 9 and loads back as the same
                        // text.
                        case "Select": pilotRatings = 0; break;
                        case "Student": pilotRatings = 1; break;
                        case "Student - Sport": pilotRatings = 9; break;
                        case "Private": pilotRatings = 2; break;
                        case "Commercial": pilotRatings = 3; break;
                        case "ATP": pilotRatings = 4; break;
                        case "Sport": pilotRatings = 8; break;
                    }

                    // Medical Class Update 04/09/2021
                    switch (ddlMedicalClass.SelectedItem as string)
                    {
                        case "Select": medClass = 0; break;
                        case "1": medClass = 1; break;
                        case "2": medClass = 2; break;
                        case "3": medClass = 3; break;
                        case "Basic Med": medClass = 4; break;
                    }

                    // bind values to pilot
                    pilot.WebUserID = App.webUser.ID;
                    pilot.MedicalClass = medClass;
                    pilot.PilotRatingID = pilotRatings;

                    // A failed save throws before the success alert.
                    await Controllers.Pilot.SavePilot(pilot);
                    await DisplayAlert("Success", "Saved Pilot Record", "OK");
                }
            }
            catch (Exception err)
            {
                // Only exceptions from the mapping or the save reach this alert; the page stays
                // open so the user can try again.
                await DisplayAlert("Error", err.Message, "OK");
            }
        }
    }
}
