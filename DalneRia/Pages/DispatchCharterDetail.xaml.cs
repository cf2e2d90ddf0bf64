/*
 * Drives a page for editing one charter dispatch leg. It fills the form from the Models.Dispatch
 * it receives, binds that object as the BindingContext, and wires focus, text and tap handlers to
 * the entry fields. When a time or Hobbs field loses focus, the page works out suggested Out, Off,
 * On and In times from the leg date, the Hobbs difference and the current web user's BlockOutAdj
 * and BlockInAdj values. It writes these as "Use HH:mm" captions on the autofill buttons, and
 * SetButtonAttr then decides which buttons show. Typing three or more characters in the From or To
 * field starts an airport search, guarded by the page's IsBusy flag and by SurpressEvent.
 */
using DalneRia;
using DalneRia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchCharterDetail : ContentPage
    {
        /// <summary>
        /// The leg being edited. It is the BindingContext, and the handlers read its stored airport
        /// names and Out, Off and On times to tell whether the user changed a field.
        /// </summary>
        public Models.Dispatch dispatch;
        /// <summary>
        /// While true, the From and To text handlers ignore every change, so code can write airport
        /// text without starting a search.
        /// </summary>
        public bool SurpressEvent { get; set; }

        /// <summary>
        /// LoadData runs before the TextChanged handlers are attached, so writing the stored
        /// airport names into txtFrom and txtTo starts no search. The fuel values are rounded in
        /// LoadData before the BindingContext is assigned. If any step throws, the rest of the
        /// constructor is skipped and an alert, which is not awaited, shows the message.
        /// </summary>
        public DispatchCharterDetail(Models.Dispatch obj)
        {
            try
            {
                InitializeComponent();
                slActivityIndicator.IsVisible = true;

                dispatch = obj;
                LoadForm();
                LoadData();

                // Set the ViewModel as the current object
                // of this ContentPage's BindingContext.
                this.BindingContext = dispatch;

                this.txtFrom.TextChanged += txtFrom_TextChanged;
                this.txtTo.TextChanged += txtTo_TextChanged;
                this.listFrom.ItemSelected += listFrom_ItemSelected;
                this.listTo.ItemSelected += listTo_ItemSelected;
                this.listFrom.ItemTemplate = FromAirportTemplate;
                this.listTo.ItemTemplate = ToAirportTemplate;
                // Begin Hobbs has no Unfocused handler, so editing it alone never rebuilds the
                // suggestions; only leaving End Hobbs or a time field does.
                this.txtBeginHobbs.Focused += txtBeginHobbs_Focused;
                this.txtEndHobbs.Focused += txtEndHobbs_Focused;
                this.txtEndHobbs.Unfocused += txtEndHobbs_Unfocused;
                this.txtOut.Focused += txtOut_Focused;
                this.txtOut.Unfocused += txtOut_Unfocused;
                this.txtOff.Focused += txtOff_Focused;
                this.txtOff.Unfocused += txtOff_Unfocused;
                this.txtOn.Focused += txtOn_Focused;
                this.txtOn.Unfocused += txtOn_Unfocused;
                this.txtIn.Focused += txtIn_Focused;
                this.txtIn.Unfocused += txtIn_Unfocused;
                this.txFuelBegin.Focused += txFuelBegin_Focused;
                this.txFuelUsed.Focused += txFuelUsed_Focused;
                this.txtGalAdded.Focused += txtGalAdded_Focused;

                // Each clear icon gets its own recognizer, and the string passed names the field
                // it acts on. ClearTime is used for the Hobbs and fuel fields as well as the four
                // times.
                var tgrInstructor = new TapGestureRecognizer();
                tgrInstructor.Tapped += (s, e) => ClearDropDown("Instructor");
                this.imgInstructor.GestureRecognizers.Add(tgrInstructor);
                var tgrInstructor2 = new TapGestureRecognizer();
                tgrInstructor2.Tapped += (s, e) => ClearDropDown("Instructor2");
                this.imgInstructor2.GestureRecognizers.Add(tgrInstructor2);
                var tgrOut = new TapGestureRecognizer();
                tgrOut.Tapped += (s, e) => ClearTime("txtOut");
                this.imgOut.GestureRecognizers.Add(tgrOut);
                var tgrOff = new TapGestureRecognizer();
                tgrOff.Tapped += (s, e) => ClearTime("txtOff");
                this.imgOff.GestureRecognizers.Add(tgrOff);
                var tgrOn = new TapGestureRecognizer();
                tgrOn.Tapped += (s, e) => ClearTime("txtOn");
                this.imgOn.GestureRecognizers.Add(tgrOn);
                var tgrIn = new TapGestureRecognizer();
                tgrIn.Tapped += (s, e) => ClearTime("txtIn");
                this.imgIn.GestureRecognizers.Add(tgrIn);
                var tgrBeginHobbs = new TapGestureRecognizer();
                tgrBeginHobbs.Tapped += (s, e) => ClearTime("txtBeginHobbs");
                this.imgBeginHobbs.GestureRecognizers.Add(tgrBeginHobbs);
                var tgrEndHobbs = new TapGestureRecognizer();
                tgrEndHobbs.Tapped += (s, e) => ClearTime("txtEndHobbs");
                this.imgEndHobbs.GestureRecognizers.Add(tgrEndHobbs);
                var tgrBeginFuel = new TapGestureRecognizer();
                tgrBeginFuel.Tapped += (s, e) => ClearTime("txFuelBegin");
                this.imgBeginFuel.GestureRecognizers.Add(tgrBeginFuel);
                var tgrFuelUsed = new TapGestureRecognizer();
                tgrFuelUsed.Tapped += (s, e) => ClearTime("txFuelUsed");
                this.imgFuelUsed.GestureRecognizers.Add(tgrFuelUsed);
                var tgrGalAdded = new TapGestureRecognizer();
                tgrGalAdded.Tapped += (s, e) => ClearTime("txtGalAdded");
                this.imgGalAdded.GestureRecognizers.Add(tgrGalAdded);

                // The indicator is hidden only on success; an exception skips this line and leaves
                // it visible.
                slActivityIndicator.IsVisible = false;
            }
            catch (Exception e)
            {
                DisplayAlert("Error", e.Message, "OK");
            }
        }
        /// <summary>
        /// Both instructor pickers share the same pilot list from App, and only when
        /// App.IsPartysLoaded is set; otherwise their item source is left unchanged.
        /// </summary>
        private void LoadForm()
        {
            try
            {
                if (App.IsPartysLoaded)
                {
                    this.lstInstructors.ItemsSource = App.pilotList.pilots;
                    this.lstInstructors2.ItemsSource = App.pilotList.pilots;
                }
            }
            catch (Exception e)
            {
                DisplayAlert("Error", e.Message, "OK");
            }
        }
        /// <summary>
        /// Copies stored values into the entries that are filled by code. Airport names are written
        /// only when the matching ID is set. Each of the four times is written as HH:mm only when
        /// its stored string parses; one that fails leaves its entry as it was.
        /// </summary>
        private void LoadData()
        {
            try
            {
                if (this.dispatch.FromAirportID != null)
                {
                    this.txtFrom.Text = dispatch.FromAirport;
                }
                if (this.dispatch.ToAirportID != null)
                {
                    this.txtTo.Text = dispatch.ToAirport;
                }
                DateTime DT;
                if (DateTime.TryParse(dispatch.DateOut, out DT))
                {
                    this.txtOut.Text = DT.ToString("HH:mm");
                }
                if (DateTime.TryParse(dispatch.DateOff, out DT))
                {
                    this.txtOff.Text = DT.ToString("HH:mm");
                }
                if (DateTime.TryParse(dispatch.DateOn, out DT))
                {
                    this.txtOn.Text = DT.ToString("HH:mm");
                }
                if (DateTime.TryParse(dispatch.DateIn, out DT))
                {
                    this.txtIn.Text = DT.ToString("HH:mm");
                }

                // A null fuel value becomes 0. Math.Round with no mode rounds halves to even, so
                // 12.5 becomes 12 and 13.5 becomes 14.
                dispatch.FuelBegin = Math.Round(dispatch.FuelBegin.GetValueOrDefault());
                dispatch.FuelUsed = Math.Round(dispatch.FuelUsed.GetValueOrDefault());
                dispatch.GallonsAdded = Math.Round(dispatch.GallonsAdded.GetValueOrDefault());
                // The leg is stamped with the ID of App.webUser each time the page opens.
                dispatch.WebUserID = App.webUser.ID;
            }
            catch (Exception e)
            {
                DisplayAlert("Error", e.Message, "OK");
            }

        }
        /// <summary>
        /// Every Focused handler here puts the cursor at the start and selects the whole text, so
        /// the next keystroke replaces the value. A null Text leaves nothing selected.
        /// </summary>
        private void txtBeginHobbs_Focused(object sender, FocusEventArgs e)
        {
            this.txtBeginHobbs.CursorPosition = 0;
            if (this.txtBeginHobbs.Text != null)
            {
                this.txtBeginHobbs.SelectionLength = this.txtBeginHobbs.Text.Length;
            }
        }
        private void txtEndHobbs_Focused(object sender, FocusEventArgs e)
        {
            this.txtEndHobbs.CursorPosition = 0;
            if (this.txtEndHobbs.Text != null)
            {
                this.txtEndHobbs.SelectionLength = this.txtEndHobbs.Text.Length;
            }
        }
        private void txtOut_Focused(object sender, FocusEventArgs e)
        {
            this.txtOut.CursorPosition = 0;
            if (this.txtOut.Text != null)
            {
                this.txtOut.SelectionLength = this.txtOut.Text.Length;
            }
        }
        private void txtOff_Focused(object sender, FocusEventArgs e)
        {
            this.txtOff.CursorPosition = 0;
            if (this.txtOff.Text != null)
            {
                this.txtOff.SelectionLength = this.txtOff.Text.Length;
            }
        }
        private void txtOn_Focused(object sender, FocusEventArgs e)
        {
            this.txtOn.CursorPosition = 0;
            if (this.txtOn.Text != null)
            {
                this.txtOn.SelectionLength = this.txtOn.Text.Length;
            }
        }
        private void txtIn_Focused(object sender, FocusEventArgs e)
        {
            this.txtIn.CursorPosition = 0;
            if (this.txtIn.Text != null)
            {
                this.txtIn.SelectionLength = this.txtIn.Text.Length;
            }
        }
        /// <summary>
        /// The same select-all behaviour applies to the three fuel fields.
        /// </summary>
        private void txFuelBegin_Focused(object sender, FocusEventArgs e)
        {
            this.txFuelBegin.CursorPosition = 0;
            if (this.txFuelBegin.Text != null)
            {
                this.txFuelBegin.SelectionLength = this.txFuelBegin.Text.Length;
            }
        }
        private void txFuelUsed_Focused(object sender, FocusEventArgs e)
        {
            this.txFuelUsed.CursorPosition = 0;
            if (this.txFuelUsed.Text != null)
            {
                this.txFuelUsed.SelectionLength = this.txFuelUsed.Text.Length;
            }
        }
        private void txtGalAdded_Focused(object sender, FocusEventArgs e)
        {
            this.txtGalAdded.CursorPosition = 0;
            if (this.txtGalAdded.Text != null)
            {
                this.txtGalAdded.SelectionLength = this.txtGalAdded.Text.Length;
            }
        }
        /// <summary>
        /// Runs after End Hobbs is edited and anchors every suggestion on the Off time; the Off
        /// caption itself is not touched. With Off 08:12, a flown span of 1.5 (90 minutes),
        /// BlockOutAdj 0.2 and BlockInAdj 0.1, the captions become On 09:42, Out 08:00 and In
        /// 09:48.
        /// </summary>
        private void txtEndHobbs_Unfocused(object sender, FocusEventArgs e)
        {
            double BeginHobbs, EndHobbs;
            string strHobbs;
            // Suggestions are only rebuilt when both Hobbs readings parse and an Off time exists.
            if (double.TryParse(this.txtBeginHobbs.Text, out BeginHobbs) &&
                double.TryParse(this.txtEndHobbs.Text, out EndHobbs) &&
                !string.IsNullOrEmpty(this.txtOff.Text))
            {
                // The difference is rounded to one tenth first, so a span of 1.66 becomes "1.7"
                // before it is split into hours and tenths.
                strHobbs = Math.Round(EndHobbs - BeginHobbs, 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
                double numHobbs;
                // The text is split at the point. With the example value "1.7", decPos is 1 and
                // the result is 1*60 + 7*6 = 102 minutes. Each tenth of an hour is 6 minutes. The
                // text is written with the invariant culture, so its separator is always ".".
                int decPos = strHobbs.IndexOf(".");
                if (decPos > 0)
                {
                    numHobbs = Convert.ToInt16(strHobbs.Substring(0, decPos)) * 60;
                    decPos++;
                    numHobbs = numHobbs + (Convert.ToInt16(strHobbs.Substring(decPos, strHobbs.Length - decPos)) * 6);
                }
                else
                {
                    // A whole number such as "2" has no point and gives 120 minutes.
                    numHobbs = Convert.ToInt16(strHobbs) * 60;
                }

                //BlockTimes
                DateTime newDateTime = Convert.ToDateTime(dpLegDate.Date.ToShortDateString() + " " + this.txtOff.Text);
                // The Off text is joined to the leg date and parsed with the current culture. The
                // caption shows only HH:mm, so a sum past midnight shows the next day's time:
                // 23:30 plus 90 minutes shows 01:00.
                btnOnAutoFill.Text = "Use " + newDateTime.AddMinutes(numHobbs).ToString("HH:mm");

                // BlockOutAdj times 10 times 6, that is 60, gives minutes. It is negated because
                // Out comes before Off, so 0.2 gives -12 minutes.
                double blockadj = Convert.ToDouble(App.webUser.BlockOutAdj * 10m * 6m) * -1;
                btnOutAutoFill.Text = "Use " + newDateTime.AddMinutes(blockadj).ToString("HH:mm");

                // In is Off plus the flown minutes plus BlockInAdj in minutes.
                blockadj = numHobbs + Convert.ToDouble(App.webUser.BlockInAdj * 10m * 6m);
                btnInAutoFill.Text = "Use " + newDateTime.AddMinutes(blockadj).ToString("HH:mm");
            }

            // Called even when the inputs did not parse, so button visibility is refreshed against
            // the current field text.
            SetButtonAttr();

        }
        /// <summary>
        /// Anchors the chain on Out: Off is Out plus BlockOutAdj minutes, On is Off plus the Hobbs
        /// minutes, and In is On plus BlockInAdj minutes. With Out 08:00, BlockOutAdj 0.2, a span
        /// of 1.5 and BlockInAdj 0.1, this gives 08:12, 09:42 and 09:48.
        /// </summary>
        private void txtOut_Unfocused(object sender, FocusEventArgs e)
        {
            // If nothing was entereted, get out
            if (this.txtOut.Text == "")
            {
                return;
            }

            string strHobbs;

            //If the value did not change, get out
            if (DateTime.TryParse(this.dispatch.DateOut, out DateTime oldTime) && oldTime.ToString("HH:mm") == this.txtOut.Text)
            {
                return;
            }

            // SetTimeFormat runs before the Out text is parsed below.
            this.SetTimeFormat("txtOut");


            //Calculate what the off time would be (out + block time out)
            DateTime newDateTime = Convert.ToDateTime(dpLegDate.Date.ToShortDateString() + " " + this.txtOut.Text);
            btnOutAutoFill.Text = "Use " + newDateTime.ToString("HH:mm");

            double blockadj = Convert.ToDouble(App.webUser.BlockOutAdj * 10m * 6m);
            newDateTime = newDateTime.AddMinutes(blockadj);
            // Out is the field just typed, so its caption ends up empty and SetButtonAttr hides
            // its button.
            btnOutAutoFill.Text = "";
            btnOffAutoFill.Text = "Use " + newDateTime.ToString("HH:mm");

            //Calcualate what the on would be (out + block time out + hobbs)
            double BeginHobbs, EndHobbs;
            double numHobbs;
            // Without two parsable Hobbs readings only the Off suggestion is refreshed, and On and
            // In keep their earlier captions.
            if (double.TryParse(this.txtBeginHobbs.Text, out BeginHobbs) &&
            double.TryParse(this.txtEndHobbs.Text, out EndHobbs))
            {
                strHobbs = Math.Round(EndHobbs - BeginHobbs, 1).ToString(System.Globalization.CultureInfo.InvariantCulture);

                int decPos = strHobbs.IndexOf(".");
                if (decPos > 0)
                {
                    numHobbs = Convert.ToInt16(strHobbs.Substring(0, decPos)) * 60;
                    decPos++;
                    numHobbs = numHobbs + (Convert.ToInt16(strHobbs.Substring(decPos, strHobbs.Length - decPos)) * 6);
                }
                else
                {
                    numHobbs = Convert.ToInt16(strHobbs) * 60;
                }
                // newDateTime already holds the suggested Off, so On builds on it.
                newDateTime = newDateTime.AddMinutes(numHobbs);
                btnOnAutoFill.Text = "Use " + newDateTime.ToString("HH:mm");

                //Calcualate what the In would be (out + block time out + hobbs + block time in)
                blockadj = Convert.ToDouble(App.webUser.BlockInAdj * 10m * 6m);
                newDateTime = newDateTime.AddMinutes(blockadj);
                btnInAutoFill.Text = "Use " + newDateTime.ToString("HH:mm");
            }

            this.SetButtonAttr();
        }
        /// <summary>
        /// Anchors on Off. Once past the guards, the Out suggestion is Off minus BlockOutAdj
        /// minutes; On and In are suggested only when both Hobbs readings parse.
        /// </summary>
        private void txtOff_Unfocused(object sender, FocusEventArgs e)
        {

            // If nothing was entereted, get out
            if (this.txtOff.Text == "")
            {
                return;
            }

            string strHobbs;

            //If the value did not change, get out
            if (DateTime.TryParse(this.dispatch.DateOff, out DateTime oldTime) && oldTime.ToString("HH:mm") == this.txtOff.Text)
            {
                return;
            }

            this.SetTimeFormat("txtOff");
            //Calculate what the out time should be (off - block time out)
            DateTime newDateTime = Convert.ToDateTime(dpLegDate.Date.ToShortDateString() + " " + this.txtOff.Text);
            btnOffAutoFill.Text = "Use " + newDateTime.ToString("HH:mm");

            double blockadj = Convert.ToDouble(App.webUser.BlockOutAdj * 10m * 6m) * -1;
            // Off is the field just typed, so its caption is cleared and its button hidden.
            btnOffAutoFill.Text = "";
            // AddMinutes returns a new value here without storing it, so newDateTime stays at Off
            // and the On suggestion below starts from Off, not Out.
            btnOutAutoFill.Text = "Use " + newDateTime.AddMinutes(blockadj).ToString("HH:mm");

            double BeginHobbs, EndHobbs;
            double numHobbs;
            if (double.TryParse(this.txtBeginHobbs.Text, out BeginHobbs) &&
            double.TryParse(this.txtEndHobbs.Text, out EndHobbs))
            {
                strHobbs = Math.Round(EndHobbs - BeginHobbs, 1).ToString(System.Globalization.CultureInfo.InvariantCulture);

                int decPos = strHobbs.IndexOf(".");
                if (decPos > 0)
                {
                    numHobbs = Convert.ToInt16(strHobbs.Substring(0, decPos)) * 60;
                    decPos++;
                    numHobbs = numHobbs + (Convert.ToInt16(strHobbs.Substring(decPos, strHobbs.Length - decPos)) * 6);
                }
                else
                {
                    numHobbs = Convert.ToInt16(strHobbs) * 60;
                }

                newDateTime = newDateTime.AddMinutes(numHobbs);
                btnOnAutoFill.Text = "Use " + newDateTime.ToString("HH:mm");

                blockadj = Convert.ToDouble(App.webUser.BlockInAdj * 10m * 6m);
                newDateTime = newDateTime.AddMinutes(blockadj);
                btnInAutoFill.Text = "Use " + newDateTime.ToString("HH:mm");
            }

            this.SetButtonAttr();
        }
        /// <summary>
        /// Suggests In as On plus BlockInAdj minutes, and may fill End Hobbs from the span between
        /// Off and On.
        /// </summary>
        private void txtOn_Unfocused(object sender, FocusEventArgs e)
        {
            // If nothing was entereted, get out
            if (this.txtOn.Text == "")
            {
                return;
            }

            //If the value did not change, get out
            if (DateTime.TryParse(this.dispatch.DateOn, out DateTime oldTime) && oldTime.ToString("HH:mm") == this.txtOn.Text)
            {
                return;
            }

            this.SetTimeFormat("txtOn");
            //Calculate what the in time should be (on + block time in)
            DateTime newDateTime = Convert.ToDateTime(dpLegDate.Date.ToShortDateString() + " " + this.txtOn.Text);
            // The On caption equals the typed time, so SetButtonAttr hides it when the two texts
            // match.
            btnOnAutoFill.Text = "Use " + newDateTime.ToString("HH:mm");

            double blockadj = Convert.ToDouble(App.webUser.BlockInAdj * 10m * 6m);
            newDateTime = newDateTime.AddMinutes(blockadj);
            btnInAutoFill.Text = "Use " + newDateTime.ToString("HH:mm");

            // End Hobbs is derived from Off and On only when the user has left it empty, so a
            // typed reading is never overwritten, and only when Off and Begin Hobbs are filled.
            if ((this.txtEndHobbs.Text == "" || this.txtEndHobbs.Text == null) &&
                !string.IsNullOrEmpty(this.txtOff.Text) && !string.IsNullOrEmpty(this.txtBeginHobbs.Text))
            {
                DateTime off, on;
                double numHobbs;
                string strHobbs;
                int decPos;

                // Both times are parsed without a date, so they land on the same day and the span
                // is simply On minus Off.
                off = Convert.ToDateTime(this.txtOff.Text);
                on = Convert.ToDateTime(this.txtOn.Text);

                // Minutes divided by 60 give hours, so 08:12 to 09:52 is 100 minutes, or 1.666...
                // hours.
                numHobbs = on.Subtract(off).TotalMinutes / 60;
                strHobbs = numHobbs.ToString(System.Globalization.CultureInfo.InvariantCulture);
                decPos = strHobbs.IndexOf(".");
                if (decPos > 0)
                {
                    // The hours are truncated to one decimal rather than rounded, so 1.666...
                    // becomes "1.6". Like the Hobbs split, the text is written and read back with
                    // the invariant culture.
                    strHobbs = strHobbs.Substring(0, decPos) + "." + strHobbs.Substring(decPos + 1, 1);
                }
                // Begin Hobbs plus the flown tenths gives the End reading, for example 1232.8 +
                // 1.6 = 1234.4.
                this.txtEndHobbs.Text = (Convert.ToDecimal(strHobbs, System.Globalization.CultureInfo.InvariantCulture) + Convert.ToDecimal(this.txtBeginHobbs.Text)).ToString();
            }

            this.SetButtonAttr();
        }
        /// <summary>
        /// Leaving In only formats its text; no suggestion is derived from In.
        /// </summary>
        private void txtIn_Unfocused(object sender, FocusEventArgs e)
        {
            this.SetTimeFormat("txtIn");
        }
        /// <summary>
        /// Handles each of the four autofill buttons in turn. An empty caption hides the button,
        /// and so does a caption whose time after the four-character "Use " prefix equals the
        /// field's text; otherwise the button shows. For example, "Use 09:42" is hidden while txtOn
        /// holds "09:42" and shown while it holds "09:40".
        /// </summary>
        private void SetButtonAttr()
        {
            if (this.btnOutAutoFill.Text == "")
            {
                this.btnOutAutoFill.IsVisible = false;
            }
            else if (this.txtOut.Text == this.btnOutAutoFill.Text.Substring(4, this.btnOutAutoFill.Text.Length - 4))
            {
                this.btnOutAutoFill.IsVisible = false;
            }
            else
            {
                this.btnOutAutoFill.IsVisible = true;
            }
            if (this.btnOffAutoFill.Text == "")
            {
                this.btnOffAutoFill.IsVisible = false;
            }
            else if (this.txtOff.Text == this.btnOffAutoFill.Text.Substring(4, this.btnOffAutoFill.Text.Length - 4))
            {
                this.btnOffAutoFill.IsVisible = false;
            }
            else
            {
                this.btnOffAutoFill.IsVisible = true;
            }
            if (this.btnOnAutoFill.Text == "")
            {
                this.btnOnAutoFill.IsVisible = false;
            }
            else if (this.txtOn.Text == this.btnOnAutoFill.Text.Substring(4, this.btnOnAutoFill.Text.Length - 4))
            {
                this.btnOnAutoFill.IsVisible = false;
            }
            else
            {
                this.btnOnAutoFill.IsVisible = true;
            }
            if (this.btnInAutoFill.Text == "")
            {
                this.btnInAutoFill.IsVisible = false;
            }
            else if (this.txtIn.Text == this.btnInAutoFill.Text.Substring(4, this.btnInAutoFill.Text.Length - 4))
            {
                this.btnInAutoFill.IsVisible = false;
            }
            else
            {
                this.btnInAutoFill.IsVisible = true;
            }
        }
        /// <summary>
        /// Ignores changes while SurpressEvent is set or when the text equals the stored
        /// FromAirport, such as the value LoadData wrote. Otherwise the suggestion list is made
        /// visible, even for empty text.
        /// </summary>
        private void txtFrom_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.SurpressEvent && this.txtFrom.Text != dispatch.FromAirport)
            {
                if (!this.listFrom.IsVisible)
                {
                    this.listFrom.IsVisible = true;
                }

                if (this.txtFrom.Text.Length == 0)
                {
                    this.listFrom.IsVisible = true;
                }

                // If the length of the typed text is more than 2 characters
                // and the query has not been run, execute the querry.
                if (this.txtFrom.Text.Length > 2 && !IsBusy)
                {
                    // IsBusy is the page's own property and is shared with the To search, so while
                    // it is true neither field starts another query.
                    IsBusy = true;
                    this.GetFromAirportsBySearchString();
                }
            }
        }
        /// <summary>
        /// Mirrors the From handler for the To field, comparing against the stored ToAirport and
        /// searching from three characters on.
        /// </summary>
        private void txtTo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.SurpressEvent && this.txtTo.Text != dispatch.ToAirport)
            {
                if (!this.listTo.IsVisible)
                {
                    this.listTo.IsVisible = true;
                }

                if (this.txtTo.Text.Length == 0)
                {
                    this.listTo.IsVisible = true;
                }

                // If the length of the typed text is more than 2 characters
                // and the query has not been run, execute the querry.
                if (this.txtTo.Text.Length > 2 && !IsBusy)
                {
                    IsBusy = true;
                    this.GetToAirportsBySearchString();
                }
            }
        }

    }
}
