/*
 * Shows a map page centred on an invoice's stored coordinates, with one place pin marking the
 * sale.
 */
using System;
using System.Runtime.CompilerServices;
using POS_FORMS.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoiceMap : ContentPage
    {
        Xamarin.Forms.Maps.Position position;
        public InvoiceMap(Invoice invoice)
        {
            InitializeComponent();
            position = new Position(invoice.Latitude, invoice.Longitude);


            Pin pin = new Pin
            {
                Type = PinType.Place,
                Position = position,
                Label = "Venta",
                Address = ""
            };

            customMap.Pins.Add(pin);

            int zoomLevel = 14;
            // The span halves with each zoom step: at level 14 it is 360 / 2^14 = 360 / 16384 ≈
            // 0.022 degrees, used for both latitude and longitude.
            double latlongDegrees = 360 / (Math.Pow(2, zoomLevel));

            // Centres the view on the pin using that span.
            customMap.MoveToRegion(new MapSpan(position, latlongDegrees, latlongDegrees));

        }
    }
}
