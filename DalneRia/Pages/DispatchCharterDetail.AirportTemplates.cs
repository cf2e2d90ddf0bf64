/*
 * Builds the list cell shown for an airport on the charter detail page. The from and to templates
 * both use one cell factory. Each cell is a one-row grid that shows the Identifier in blue, with
 * the Name in black beside it.
 */
using Newtonsoft.Json;
using DalneRia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    public partial class DispatchCharterDetail : ContentPage
    {
        /// <summary>
        /// Each read of this property builds a new DataTemplate, and the list calls the factory
        /// once for each cell it creates.
        /// </summary>
        private DataTemplate FromAirportTemplate => new DataTemplate(CreateAirportCell);

        private DataTemplate ToAirportTemplate => new DataTemplate(CreateAirportCell);

        private static ViewCell CreateAirportCell()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var identifierLabel = new Label
            {
                TextColor = Color.Blue,
                HorizontalOptions = LayoutOptions.End
            };
            // The path is a string, looked up at runtime on the cell's BindingContext, so renaming
            // the model property does not cause a compile error.
            identifierLabel.SetBinding(Label.TextProperty, "Identifier");
            Grid.SetRow(identifierLabel, 0);
            Grid.SetColumn(identifierLabel, 0);
            grid.Children.Add(identifierLabel);

            var nameLabel = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.End
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 1);
            grid.Children.Add(nameLabel);

            return new ViewCell { View = grid };
        }
    }
}
