namespace Com.Google.Android.Flexbox {

	/// <summary>
	///  Custom annotation showing <c>AlignItems</c> value
	/// </summary>
	[global::Android.Runtime.Annotation ("com.google.android.flexbox.AlignItems")]
	public class AlignItemsAttribute : global::System.Attribute {
	}
}
