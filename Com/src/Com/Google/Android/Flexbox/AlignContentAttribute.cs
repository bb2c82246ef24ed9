namespace Com.Google.Android.Flexbox {

	/// <summary>
	///  Custom annotation showing <c>AlignContent</c> value
	/// </summary>
	[global::Android.Runtime.Annotation ("com.google.android.flexbox.AlignContent")]
	public class AlignContentAttribute : global::System.Attribute {
	}
}
