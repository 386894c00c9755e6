[assembly: global::Android.Runtime.ResourceDesignerAttribute("POS_FORMS.Droid.Resource", IsApplication=true)]

namespace POS_FORMS.Droid
{
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
