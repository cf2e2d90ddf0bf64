/*
 * Attaches to an Entry and trims its text whenever an edit leaves a value that double.TryParse
 * rejects.
 */
using System;
using Xamarin.Forms;

namespace DalneRia.Classes
{
    public class NumericValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }


        /// <summary>
        /// Each removal sets Text, which raises TextChanged again, so one character is dropped per
        /// pass until the text parses: "1a2b" becomes "1a2", then "1a", then "1". Blank text is
        /// left as it is.
        /// </summary>
        static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                Double result;
                bool isValid = double.TryParse(args.NewTextValue, out result);

                if (isValid)
                {
                    ((Entry)sender).Text = args.NewTextValue;
                }
                else
                {
                    ((Entry)sender).Text = args.NewTextValue.Remove(args.NewTextValue.Length - 1);
                }
            }
        }
    }
}
