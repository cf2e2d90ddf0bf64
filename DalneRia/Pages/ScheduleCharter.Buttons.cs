/*
 * Handles the Save, Delete and Dispatch buttons of the charter scheduling page, and turns the
 * server's zero or negative result codes into an error label. Save and Delete share one pattern:
 * disable the buttons, mark the shared schedule object busy, await the Schedule controller, then
 * read the answer as a number. A positive number sets App.RefreshSelf and pops the page. Otherwise
 * the cached resourceList, pilotList, scheduleFunctionList and cancellationList fields are put
 * back on schedule and DisplayResult shows the reason. Dispatch only opens a DispatchCharter page
 * for the current schedule ID.
 */
using DalneRia.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using DalneRia.Controllers;

namespace DalneRia.Pages
{
	public partial class ScheduleCharter : ContentPage
	{
		/// <summary>
		/// Picks a message for a result code and replaces anything already in lblMessage with it. A
		/// code with no case, positive ones included, leaves text empty, so an empty error label is
		/// still shown.
		/// </summary>
		void DisplayResult(int resultCode)
		{
			string text = "";
			switch (resultCode)
			{
                case -200: //{0}:  You have exceeded the Max Number of Days in Advance to Schedule, please check and try again...
					text = "You have exceeded the Max Number of Days in Advance to Schedule, please check and try again...";
					break;
				case -600: //{0}:  This record has changed, you need to refresh your screen...
					text = "This record has changed, you need to refresh your screen...";
					break;
				case -1600:
					text = "You do not have proper access to schedule one or more of the selected resources.";
					break;
				case -1500:
					// Front desk users and above get third-person wording about the Pilot; other
					// users are addressed as "you".
					if (App.webUser.IsFrontDeskOrAbove())
						text = "Neither the Pilot nor Instructor is current or will be current in this Aircraft for the requested Schedule Time.";
					else
						text = "You or the Instructor are NOT or WILL NOT be Current in this Aircraft for the time you are trying to schedule.";
					break;
				case -100:
					text = "There has been a scheduling conflict, please check and try again...";
					break;
                case -1200://{0}:  The schedule has been locked down for the time you're scheduling, please check and try again...
                    text = "The schedule has been locked down for the time you're scheduling, please check and try again...";
					break;
				case -1100:
                    //{0}:  The schedule has been locked down for the time you're scheduling, please check and try again...
                    text = "The schedule has been locked down for the time you're scheduling, please check and try again...";
					break;
                case -300:
					text = "You are currently locked out from Scheduling.";
					break;
				case -301:
					text = "This schedule is read only!.";
					break;
				case -400:
					text = "You are past the Mimimum Cancellation Point.";
					break;
				case -500:
                    // {0}:  Password is wrong...
					text = "Password in incorrect for this user, please check and try again...";
					break;
				case -700:
                    //{0}:  You have not been checked out in this resource...
                    string resourceText;
					string instructorText;
					string clientText;
					// Resource-type apps use the descriptors stored on the web user, and other
					// apps fall back to aviation terms. For example, a non-resource front desk
					// user with both a resource and an instructor selected sees "Neither the Pilot
					// nor the Instructor has been checked out in this Aircraft...".
					if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource)
					{
						resourceText = App.webUser.ResourceDescriptor;
						instructorText = App.webUser.InstructorDescriptor;
						clientText = App.webUser.ClientDescriptor;
					}
					else
					{
						resourceText = "Aircraft";
						instructorText = "Instructor";
						clientText = "Pilot";
					}

					if (App.webUser.IsFrontDeskOrAbove())
					{
						// The "Neither" wording is used only when both a resource and an
						// instructor are selected; otherwise only the client is mentioned.
						if (schedule.SelectedResource != null && schedule.SelectedInstructor != null)
							text = "Neither the " + clientText + " nor the " + instructorText + " has been checked out in this " + resourceText + "...";
						else
							text = "This " + clientText + " has not been checked out in this " + resourceText + "...";
					}
					else
					{
						if (schedule.SelectedResource != null && schedule.SelectedInstructor != null)
							text = "Neither you nor the " + instructorText + " has been checked out in this " + resourceText + "...";
						else
							text = "You have not been checked out in this " + resourceText + "...";
					}

					break;
				case -701:
                    //{0}:  You can not Delete this Instructor Reservation because it is linked to an Aircraft Reservation in which you are not checked out in the Aircraft...
					text = "You can not Delete this Instructor Reservation because it is linked to an Aircraft Reservation in which you are not checked out in the Aircraft.";
					break;
				case -800:
					if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource)
						text = "You cannot schedule a(n) " + App.webUser.InstructorDescriptor + " this close to the actual start time, please check and try again...";
					else
						text = "You cannot schedule an Instructor this close to the actual start time, please check and try again...";
					break;
				case -900:
					if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource)
						text = "You have exceeded the maximum number of hours this " + App.webUser.ResourceDescriptor + " can be scheduled, please check and try again...";
					else
						text = "You have exceeded the maximum number of hours this aircraft can be scheduled, please check and try again...";
					break;
                case -1000:
                    //{0}:  The schedule has been locked down for the time you're scheduling, please check and try again...
                    text = "The schedule has been locked down for the time you're scheduling, please check and try again...";
					break;
				case -1300:
					text = "Your are not permitted to schedule your time off...";
					break;
				case -1400:
                    //{0}:  This pilot has gone over their maximum number of reservations allowed...
					text = "You have exceeded the maximum number of reservations allowed...";
					break;
				case -1700:
					text = "This pilot's status has been set to NO FLY.";
					break;
			}

			// Clearing first keeps exactly one message on screen, even after repeated refusals.
			lblMessage.Children.Clear();
			lblMessage.Children.Add(new Label { Text = text, Style = (Style)Application.Current.Resources["labelError"] });

			lblMessage.IsVisible = true;
		}
		/// <summary>
		/// Validates the form, copies the control values into schedule, sends it and handles the
		/// numeric answer. Any exception along the way restores the lists and buttons in the catch
		/// block.
		/// </summary>
		async void btnSave_Clicked(object sender, System.EventArgs e)
		{
			try
			{
				if (IsValid())
				{

					// Disabled buttons raise no Clicked events, so a second tap cannot start
					// another save while this one is awaiting the server.
					btnSave.IsEnabled = false;
					btnDelete.IsEnabled = false;
					IsBusy = true;
					schedule.IsBusy = true;
					// These lists are emptied before sending, and every refusal or exception path
					// restores them from the page's cached copies.
					schedule.PilotList = null;
					schedule.ResourceList = null;
					schedule.CancellationList = null;
					schedule.ScheduleFunctionList = null;

					schedule.SchedulerDescriptor = txtSearch.Text;
					if (schedule.SelectedResource != null)
					{
						// A PartyID of "-1" is treated as no selection, and the resource is
						// cleared to null instead of getting times.
						if (schedule.SelectedResource.PartyID == "-1")
						{
							schedule.SelectedResource = null;
						}
						else
						{
							// Each time is the picker date in the current culture's short date
							// format, then a space, then the chosen time item. The end uses
							// dpEndDate with the end time list.
							schedule.StartDateTime = dpStartDate.Date.ToShortDateString() + " " + ddlStartTime.SelectedItem.ToString();
							schedule.EndDateTime = dpEndDate.Date.ToShortDateString() + " " + ddlEndTime.SelectedItem.ToString();
						}
					}

					if (schedule.SelectedInstructor != null)
					{
						if (schedule.SelectedInstructor.PartyID == "-1")
						{
							schedule.SelectedInstructor = null;
						}
						else
						{
							// The instructor takes its times from the second pair of time lists.
							schedule.StartDateTime2 = dpStartDate.Date.ToShortDateString() + " " + ddlStartTime2.SelectedItem.ToString();
							schedule.EndDateTime2 = dpEndDate.Date.ToShortDateString() + " " + ddlEndTime2.SelectedItem.ToString();
						}
					}

					if (schedule.SelectedInstructor2 != null)
					{
						if (schedule.SelectedInstructor2.PartyID == "-1")
						{
							schedule.SelectedInstructor2 = null;
						}
						else
						{
							// A second instructor writes the same StartDateTime2 and EndDateTime2
							// fields, so both instructors share one time span.
							schedule.StartDateTime2 = dpStartDate.Date.ToShortDateString() + " " + ddlStartTime2.SelectedItem.ToString();
							schedule.EndDateTime2 = dpEndDate.Date.ToShortDateString() + " " + ddlEndTime2.SelectedItem.ToString();
						}
					}

					// Non-numeric text makes Convert.ToDecimal throw, and the catch block reports
					// it.
					schedule.EstDuration = System.Convert.ToDecimal(EstDuration.Text);
					if (schedule.Notes == null)
						schedule.Notes = "";

					// See if this is a Time Off
					if (schedule.SelectedScheduledFunction != null)
					{
						// Function ID -2 marks time off: the selected resource's party becomes the
						// scheduler, and the schedule type is set to 4.
						if (schedule.SelectedScheduledFunction.ID < 0)
						{
							if (schedule.SelectedScheduledFunction.ID == -2)
							{
								// This is a Time off
								SchedulerPartyID = System.Convert.ToInt32(schedule.SelectedResource.PartyID);
								schedule.SchedulerPartyID = SchedulerPartyID;
								schedule.ScheduleTypeID = 4;
							}
						}

						// The function ID is copied for every selected function, negative ones
						// included.
						schedule.ScheduleFunctionID = (int)schedule.SelectedScheduledFunction.ID;
					}

					if (schedule.SelectedCancellation != null)
					{
						schedule.CancellationID = (short)schedule.SelectedCancellation.ID;
					}

					// The server answers with a number as text: positive means success, zero or
					// negative is a refusal code shown by DisplayResult. postData never answers
					// null.
					string strResult = await DalneRia.Controllers.Schedule.SaveSchedule(schedule);
					if (strResult != null)
					{
						// A non-numeric answer throws here and ends in the error alert, which puts
						// the lists and buttons back.
						int intResult = System.Convert.ToInt32(strResult);
						// Only a positive number counts as success; zero and negatives go to
						// DisplayResult.
						if (intResult > 0)
						{
							// A record was added...
							App.RefreshSelf = true;
							schedule.IsBusy = false;
							// PopAsync is not awaited, so the success alert is requested while the
							// page is being removed.
							Navigation.PopAsync();
							await DisplayAlert("Success", "Saved Record", "OK");
						}
						else
						{
							// Restoring the cached lists lets the pickers show their choices again
							// so the user can correct and resubmit.
							schedule.ResourceList = resourceList;
							schedule.PilotList = pilotList;
							schedule.ScheduleFunctionList = scheduleFunctionList;
							schedule.CancellationList = cancellationList;
							DisplayResult(intResult);
							btnSave.IsEnabled = true;
							btnDelete.IsEnabled = true;
							schedule.IsBusy = false;
							IsBusy = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The catch block does the same recovery as a refusal but shows the exception
				// message in an alert instead of the error label.
				schedule.ResourceList = resourceList;
				schedule.PilotList = pilotList;
				schedule.ScheduleFunctionList = scheduleFunctionList;
				schedule.CancellationList = cancellationList;
				btnSave.IsEnabled = true;
				btnDelete.IsEnabled = true;
				schedule.IsBusy = false;
				IsBusy = false;
				DisplayAlert("Error", ex.Message, "OK");
			}
		}

		void BtnDispatch_Clicked(object sender, System.EventArgs e)
		{
			try
			{
				// The cast of ScheduleID to int throws when it has no value, and that ends in the
				// error alert.
				DispatchCharter dc = new DispatchCharter(-1, (int)schedule.ScheduleID);
				dc.Title = "Dispatch";
				Navigation.PushAsync(dc);
			}
			catch (Exception ex)
			{
				DisplayAlert("Error", ex.Message, "OK");
			}
		}

		/// <summary>
		/// Asks for confirmation, then sends the delete with the cancellation reason, notes and
		/// user. It handles the answer the same way as Save.
		/// </summary>
		async void btnDelete_Clicked(object sender, System.EventArgs e)
		{
			bool offBlock = false;
			long cancellationId = 0;

			try
			{
				// Cancel returns false, and then nothing is changed or sent.
				var action = await this.DisplayAlert("Confirm", "Delete Record", "OK", "Cancel");
				if (action && IsValidDelete())
				{
					btnSave.IsEnabled = false;
					btnDelete.IsEnabled = false;
					schedule.IsBusy = true;

					// The cancellation ID stays 0 when no cancellation reason is selected.
					if (schedule.SelectedCancellation != null)
						cancellationId = schedule.SelectedCancellation.ID;

					// See if this is the Time off
					if (schedule.ScheduleTypeID == 5 && schedule.SchedulerPartyID == schedule.ScheduledPartyID)
						offBlock = true;

					// offBlock is true only for schedule type 5 where the scheduler and the
					// scheduled party are the same. ScheduleID.Value throws when the schedule has
					// no ID, which shows the error alert.
					string strResult = await DalneRia.Controllers.Schedule.DeleteSchedule2(schedule.ScheduleID.Value, offBlock, cancellationId, schedule.Notes, schedule.WebUserID );
					if (strResult != null)
					{
						int intResult = System.Convert.ToInt32(strResult);

						// Records were deleted...
						if (intResult > 0)
						{
							// Setting RefreshSelf before popping marks that the deleted record
							// needs to be reloaded.
							App.RefreshSelf = true;
							schedule.IsBusy = false;
							Navigation.PopAsync();
							await DisplayAlert("Success", "Deleted Record", "OK");
						}
						else
						{
							// On a refusal the lists are restored and the reason is shown, the
							// same as for Save.
							schedule.ResourceList = resourceList;
							schedule.PilotList = pilotList;
							schedule.ScheduleFunctionList = scheduleFunctionList;
							schedule.CancellationList = cancellationList;
							DisplayResult(intResult);
							schedule.IsBusy = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The alert is not awaited; the handler returns as soon as it is requested.
				DisplayAlert("Error", ex.Message, "OK");
			}
		}
	}
}
