/*
 * Code-behind for the main content page; it only loads its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DalneRia
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }

}
