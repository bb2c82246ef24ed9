using Android.Content;

namespace ProjectViewer_android.Classes.Utils
{
    /// <summary>
    /// Builds an e-mail (subject, body, optional attachment) and hands it to the device's mail
    /// apps through the share chooser.
    /// </summary>
    public class EmailBuilder
    {
        private readonly Intent intent = new Intent(Intent.ActionSend);

        public EmailBuilder()
        {
            intent.SetType("message/rfc822");
        }

        public EmailBuilder SetSubject(string subject)
        {
            intent.PutExtra(Intent.ExtraSubject, subject);
            return this;
        }

        public EmailBuilder SetBody(string body)
        {
            intent.PutExtra(Intent.ExtraText, body);
            return this;
        }

        public EmailBuilder SetAttachment(Android.Net.Uri uri)
        {
            intent.PutExtra(Intent.ExtraStream, uri);
            return this;
        }

        public void Send()
        {
            AppActivity.GetActivity().StartActivity(Intent.CreateChooser(intent, AppActivity.Internationalize("kFile_Share")));
        }
    }
}
