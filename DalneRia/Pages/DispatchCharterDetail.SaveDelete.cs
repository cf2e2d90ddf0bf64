/*
 * Edits one leg of a charter trip and saves or deletes it in the leg list held by the
 * DispatchCharter page below this one in the navigation stack. Saving copies the form fields onto
 * the leg, derives times and tach readings from the Hobbs values, and places each stage time on
 * the right date. It then adds a new leg to the list, moving the last leg's landing, cycle and APU
 * values onto it. Deleting removes the leg by ID and, when it is the last leg, hands those values
 * back to the leg before it. Both handlers only change the in-memory list, set the trip header's
 * IsDirty flag and pop back to the trip page.
 */
using System;
using Xamarin.Forms;
using DalneRia.Models;

namespace DalneRia.Pages
{
    public partial class DispatchCharterDetail : ContentPage
    {
        /// <summary>
        /// Runs only when IsValid passes; a failed check leaves the buttons enabled and changes
        /// nothing, because they are disabled only after it.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            decimal diff;
            int i = 0;
            try
            {
                if (IsValid())
                {
                    btnSave.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    slActivityIndicator.IsVisible = true;
                    // The page beneath this one must be the DispatchCharter that owns the leg
                    // list; any other page type throws InvalidCastException, which the catch shows
                    // as an alert.
                    DispatchCharter dispatchCharter = (DispatchCharter)Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];
                    dispatch.FromAirport = txtFrom.Text;
                    dispatch.ToAirport = txtTo.Text;
                    dispatch.BeginHobbs = Convert.ToDecimal(txtBeginHobbs.Text);
                    dispatch.EndHobbs = Convert.ToDecimal(txtEndHobbs.Text);
                    // Instructor time and both tach end readings follow the Hobbs difference. For
                    // example, Hobbs 1200.3 to 1201.8 gives 1.5, so a tach that began at 3400.0
                    // ends at 3401.5.
                    dispatch.InstructorTime = dispatch.EndHobbs - dispatch.BeginHobbs;
                    diff = (decimal)(dispatch.EndHobbs - dispatch.BeginHobbs);
                    dispatch.EndTach1 = (decimal)(dispatch.BeginTach1 + diff);
                    dispatch.EndTach2 = (decimal)(dispatch.BeginTach2 + diff);
                    // Each stage time is the dispatch date's short-date text joined to the typed
                    // time and parsed again by Convert.ToDateTime, so both steps use the current
                    // culture; a time that cannot be parsed throws into the catch.
                    dispatch.DateOut = Convert.ToDateTime(dispatch.DispatchDate).ToShortDateString() + " " + txtOut.Text;
                    // i is -1 for a leg not in the list and 0 for the first leg. The first leg has
                    // no leg before it, so its out time always stays on the dispatch date.
                    i = dispatchCharter.dispatchList.dispatches.IndexOf(dispatch);
                    if (i != 0 && dispatchCharter.dispatchList.dispatches.Count > 0)
                    {
                        // The previous leg is the one before this leg, or the last leg for a new
                        // one.
                        i = (i < 0 ? dispatchCharter.dispatchList.dispatches.Count : i) - 1;
                        // If this leg's out time is earlier than the previous leg's, it is taken
                        // as the next day. For example, a previous leg out at 23:10 and this one
                        // at 00:40 moves this one to the following date.
                        if (Convert.ToDateTime(dispatch.DateOut) < Convert.ToDateTime(dispatchCharter.dispatchList.dispatches[i].DateOut))
                        {
                            dispatch.DateOut = Convert.ToDateTime(dispatch.DateOut).AddDays(1).ToShortDateString() + " " + txtOut.Text;
                        }
                    }
                    // Off, on and in times each move one day forward when they are earlier than
                    // the stage before. For example, out at 23:50 and off at 00:05 puts off on the
                    // next date. Each stage moves by at most one day.
                    dispatch.DateOff = Convert.ToDateTime(dispatch.DispatchDate).ToShortDateString() + " " + txtOff.Text;
                    if (Convert.ToDateTime(dispatch.DateOff) < Convert.ToDateTime(dispatch.DateOut))
                    {
                        dispatch.DateOff = Convert.ToDateTime(dispatch.DateOff).AddDays(1).ToShortDateString() + " " + txtOff.Text;
                    }
                    dispatch.DateOn = Convert.ToDateTime(dispatch.DispatchDate).ToShortDateString() + " " + txtOn.Text;
                    if (Convert.ToDateTime(dispatch.DateOn) < Convert.ToDateTime(dispatch.DateOff))
                    {
                        dispatch.DateOn = Convert.ToDateTime(dispatch.DateOn).AddDays(1).ToShortDateString() + " " + txtOn.Text;
                    }
                    dispatch.DateIn = Convert.ToDateTime(dispatch.DispatchDate).ToShortDateString() + " " + txtIn.Text;
                    if (Convert.ToDateTime(dispatch.DateIn) < Convert.ToDateTime(dispatch.DateOn))
                    {
                        dispatch.DateIn = Convert.ToDateTime(dispatch.DateIn).AddDays(1).ToShortDateString() + " " + txtIn.Text;
                    }
                    // Convert.ToDecimal throws on text that is not a number. Fields already
                    // assigned above keep their new values on the leg when that happens.
                    dispatch.FuelBegin = Convert.ToDecimal(txFuelBegin.Text);
                    dispatch.FuelUsed = Convert.ToDecimal(txFuelUsed.Text);
                    dispatch.GallonsAdded = Convert.ToDecimal(txtGalAdded.Text);
                    // Without a selected instructor the ID becomes 0, but the stored name is left
                    // as it was.
                    if (dispatch.SelectedInstructor != null)
                    {
                        dispatch.InstructorID = Convert.ToInt32(dispatch.SelectedInstructor.ID);
                        dispatch.InstructorName = dispatch.SelectedInstructor.PilotName;
                    }
                    else
                    {
                        dispatch.InstructorID = 0;
                    }
                    if (dispatch.SelectedInstructor2 != null)
                    {
                        dispatch.InstructorID2 = Convert.ToInt32(dispatch.SelectedInstructor2.ID);
                        dispatch.InstructorName2 = dispatch.SelectedInstructor2.PilotName;
                    }
                    else
                    {
                        dispatch.InstructorID2 = 0;
                    }
                    // A new leg's counts start at zero and are filled below when it takes them
                    // from the last leg; a leg already in the trip keeps its own.
                    if (!dispatchCharter.dispatchList.dispatches.Contains(dispatch))
                    {
                        dispatch.Landings = 0;
                        dispatch.Cycles = 0;
                        dispatch.Cycles2 = 0;
                    }

                    // The edit is stamped with the local time as a string and the signed-in user's
                    // PartyID. The instructor selections are cleared only after their IDs and
                    // names have been copied.
                    dispatch.UpdateDateTime = DateTime.Now.ToString();
                    dispatch.UpdatePartyID = (int)App.webUser.PartyID;
                    dispatch.EditSequence = "";
                    dispatch.SelectedInstructor = null;
                    dispatch.SelectedInstructor2 = null;
                    App.RefreshSelf = true;
                    // A leg not yet in the trip is new (a new leg reopened before the trip is
                    // saved is in it already, its ID still negative). The last leg's landing,
                    // cycle and APU values move onto it and are zeroed there, so only the newest
                    // leg carries them. A new leg in an empty trip keeps zeros.
                    if (!dispatchCharter.dispatchList.dispatches.Contains(dispatch) && dispatchCharter.dispatchList.dispatches.Count > 0)
                    {
                        // i now points to the last leg in the list, which holds the carried values
                        // until this new leg takes them.
                        i = dispatchCharter.dispatchList.dispatches.Count - 1;
                        dispatch.BeginLandings = dispatchCharter.dispatchList.dispatches[i].BeginLandings;
                        dispatchCharter.dispatchList.dispatches[i].BeginLandings = 0;
                        dispatch.Landings = dispatchCharter.dispatchList.dispatches[i].Landings;
                        dispatchCharter.dispatchList.dispatches[i].Landings = 0;
                        dispatch.BeginCycles = dispatchCharter.dispatchList.dispatches[i].BeginCycles;
                        dispatchCharter.dispatchList.dispatches[i].BeginCycles = 0;
                        dispatch.Cycles = dispatchCharter.dispatchList.dispatches[i].Cycles;
                        dispatchCharter.dispatchList.dispatches[i].Cycles = 0;
                        dispatch.BeginCycles2 = dispatchCharter.dispatchList.dispatches[i].BeginCycles2;
                        dispatchCharter.dispatchList.dispatches[i].BeginCycles2 = 0;
                        dispatch.Cycles2 = dispatchCharter.dispatchList.dispatches[i].Cycles2;
                        dispatchCharter.dispatchList.dispatches[i].Cycles2 = 0;
                        dispatch.BeginAPUCycles = dispatchCharter.dispatchList.dispatches[i].BeginAPUCycles;
                        dispatchCharter.dispatchList.dispatches[i].BeginAPUCycles = 0;
                        dispatch.APUCycles = dispatchCharter.dispatchList.dispatches[i].APUCycles;
                        dispatchCharter.dispatchList.dispatches[i].APUCycles = 0;
                        dispatch.BeginAPU = dispatchCharter.dispatchList.dispatches[i].BeginAPU;
                        dispatchCharter.dispatchList.dispatches[i].BeginAPU = 0;
                        dispatch.EndAPU = dispatchCharter.dispatchList.dispatches[i].EndAPU;
                        dispatchCharter.dispatchList.dispatches[i].EndAPU = 0;
                    }
                    // Legs already in the trip are not added again; a new leg is appended.
                    if (!dispatchCharter.dispatchList.dispatches.Contains(dispatch)) { dispatchCharter.dispatchList.dispatches.Add(dispatch); }
                    // Nothing is sent anywhere here. The header's IsDirty flag marks the trip as
                    // changed for the DispatchCharter page, and the page is popped without
                    // awaiting it.
                    dispatchCharter.dispatchHeader.IsDirty = true;
                    slActivityIndicator.IsVisible = false;
                    Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // On any failure the buttons are enabled again, the indicator is hidden and the
                // message is shown, so the user can retry from the same page.
                btnSave.IsEnabled = true;
                btnDelete.IsEnabled = true;
                slActivityIndicator.IsVisible = false;
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Deletes the leg from the trip page's list after the user confirms. Like saving, it
        /// changes only the in-memory list, marks the header dirty and returns.
        /// </summary>
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            var lastIndex = 0;
            try
            {
                // Choosing Cancel returns false and leaves everything unchanged.
                var answer = await DisplayAlert("Confirm", "Delete Record", "OK", "Cancel");
                if (answer)
                {
                    btnSave.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    slActivityIndicator.IsVisible = true;
                    App.RefreshSelf = true;
                    DispatchCharter dispatchCharter = (DispatchCharter)Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];
                    // lastIndex is the index of the last leg. With an empty list it is -1 and the
                    // loop does not run, so nothing is removed but the header is still marked
                    // dirty.
                    lastIndex = dispatchCharter.dispatchList.dispatches.Count - 1;
                    for (int i = 0; i < dispatchCharter.dispatchList.dispatches.Count; i++)
                    {
                        // The leg is matched by ID, not by reference, and only the first match is
                        // removed. If no leg has this ID, the list is left as it is.
                        if (dispatchCharter.dispatchList.dispatches[i].ID == dispatch.ID)
                        {
                            // This reverses what saving does. When the removed leg is the last of
                            // two or more, its landing, cycle and APU values go back onto the leg
                            // before it. For example, with three legs, deleting index 2 copies its
                            // values to index 1. Deleting the only leg or an earlier leg moves
                            // nothing.
                            if (i == lastIndex && lastIndex > 0)
                            {
                                lastIndex--;
                                dispatchCharter.dispatchList.dispatches[lastIndex].BeginLandings = dispatch.BeginLandings;
                                dispatchCharter.dispatchList.dispatches[lastIndex].Landings = dispatch.Landings;
                                dispatchCharter.dispatchList.dispatches[lastIndex].BeginCycles = dispatch.BeginCycles;
                                dispatchCharter.dispatchList.dispatches[lastIndex].Cycles = dispatch.Cycles;
                                dispatchCharter.dispatchList.dispatches[lastIndex].BeginCycles2 = dispatch.BeginCycles2;
                                dispatchCharter.dispatchList.dispatches[lastIndex].Cycles2 = dispatch.Cycles2;
                                dispatchCharter.dispatchList.dispatches[lastIndex].BeginAPUCycles = dispatch.BeginAPUCycles;
                                dispatchCharter.dispatchList.dispatches[lastIndex].APUCycles = dispatch.APUCycles;
                                dispatchCharter.dispatchList.dispatches[lastIndex].BeginAPU = dispatch.BeginAPU;
                                dispatchCharter.dispatchList.dispatches[lastIndex].EndAPU = dispatch.EndAPU;
                            }
                            // The values are copied before the removal, while lastIndex still
                            // points to the leg before the removed one. The break stops the loop
                            // from running over the shifted list.
                            dispatchCharter.dispatchList.dispatches.RemoveAt(i);
                            break;

                        }
                    }
                    slActivityIndicator.IsVisible = true;
                    dispatchCharter.dispatchHeader.IsDirty = true;
                    Navigation.PopAsync();
                }

            }
            catch (Exception ex)
            {
                // Errors are only shown as an alert; the page stays open.
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
