using System;
using System.CodeDom.Compiler;

namespace SharedLibrary.Droid
{
	[GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		static Resource()
		{
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public Resource()
		{
		}

		public class Attribute
		{
			static Attribute()
			{
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Attribute()
			{
			}
		}
	}
}
