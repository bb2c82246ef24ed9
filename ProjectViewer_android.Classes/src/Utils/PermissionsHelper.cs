/*
 * Keeps storage permission request codes and permission names next to checks that report read and
 * write access. The combined check needs both single checks, which return true unconditionally,
 * and the request method has an empty body.
 */
using Android;
using Android.App;
using Android.Content.PM;

using AndroidX.Core.App;
using AndroidX.Core.Content;

namespace ProjectViewer_android.Classes.Utils
{
    public static class PermissionsHelper
    {
        public const int REQUEST_READ_EXTERNAL_STORAGE = 0;
        public const int REQUEST_WRITE_EXTERNAL_STORAGE = 1;
        public const int REQUEST_READ_AND_WRITE_EXTERNAL_STORAGE = 2;


        /// <summary>
        /// Manifest permission names for reading and then writing external storage, in that order.
        /// </summary>
        public static string[] PERMISSIONS =
        {
            "android.permission.READ_EXTERNAL_STORAGE",
            "android.permission.WRITE_EXTERNAL_STORAGE"
        };

        public static bool CanReadWriteExternalStorage()
        {
            return CanReadFromExternalStorage()
                    && CanWriteOnExternalStorage();
        }

        public static bool CanReadFromExternalStorage()
        {
            return true;
        }

        public static bool CanWriteOnExternalStorage()
        {
            return true;
        }

        public static void RequestReadAndWriteExternalStoragePermission()
        {
        }

    }
}
