#pragma warning disable 1591

namespace QuanoBex.Droid {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Drawable {
			// aapt resource value: 0x7f070090
			public const int hide_password_icon_hidden = 2131165328;
			
			// aapt resource value: 0x7f070091
			public const int hide_password_icon_visible = 2131165329;
			
			// aapt resource value: 0x7f0700a4
			public const int notification_icon = 2131165348;
		}
		
		public partial class Layout {
			// aapt resource value: 0x7f0b0000
			public const int Tabbar = 2131427328;
			
			// aapt resource value: 0x7f0b0001
			public const int Toolbar = 2131427329;
		}
		
	}
}
#pragma warning restore 1591
