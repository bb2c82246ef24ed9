namespace Com.Google.Android.Flexbox {

	/// <summary>
	///  Custom annotation showing <c>AlignSelf</c> value
	/// </summary>
	[global::Android.Runtime.Annotation ("com.google.android.flexbox.AlignSelf")]
	public class AlignSelfAttribute : global::System.Attribute {
	}
}
