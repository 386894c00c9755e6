/*
 * Builds a Xamarin.Forms page from its compiled XAML markup and supplies an event handler named
 * onSend.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPage
    {
        public ContactPage()
        {
            // Named XAML elements can be used only after this call builds them.
            InitializeComponent();
        }

        /// <summary>
        /// The body is empty, so raising this event changes nothing.
        /// </summary>
        void onSend(object sender, EventArgs e)
        {
        }


    }
}
