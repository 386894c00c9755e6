// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: hosts the Forms application in the activity.
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            PageLifecycle.Attach(application);
            application.SendStart();
            PageLifecycle.Show(application.MainPage);
        }
    }
}
