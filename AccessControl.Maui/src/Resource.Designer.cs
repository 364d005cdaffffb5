#pragma warning disable 1591

namespace AccessControl.Maui
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Resource.Designer", "1.0.0.0")]
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
		public Resource()
		{
		}
	}
}
#pragma warning restore 1591
