/*
 * Code-behind for the detail content page. It only loads its XAML and rethrows any exception
 * raised while doing so.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Web;
using Newtonsoft.Json;





namespace DalneRia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPage1Detail : ContentPage
    {


        public MasterDetailPage1Detail()
        {
            try
            { 
                InitializeComponent();
            }
            catch (Exception e)
            {

                throw e;
            }

        }
    }
}
