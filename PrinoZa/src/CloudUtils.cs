using UPSClient_PCL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PrinoZa
{
    public class CloudUtils
    {
        /// <summary>
        /// File names also reject '.', which the folder list below does not, so "report.v2" fails
        /// here while the extension is presumably appended separately.
        /// </summary>
        private static string invalidInFileNames = new string(Path.GetInvalidFileNameChars())+ ".'°^!§$%&/()=?´`+*#,;:";
        /// <summary>
        /// Path.GetInvalidPathChars does not include '/' or ':', which is why they are added
        /// explicitly along with the other special characters.
        /// </summary>
        private static string invalidInFolderNames = new string(Path.GetInvalidPathChars())+ "'°^!§$%&/()=?´`+*#,;:";

        public enum CloudStorage
        {
            Box,
            Dropbox,
            OneDrive,
            GoogleDrive,
            SharePoint,
            BaseCamp,
            Drive365,
            ProjectOnline
        }

        public enum ColumnHeaders
        {
            Name,
            DateModified
        }

        public enum SortingLogic
        {
            NameAsc,
            DateDesc,
            DateAsc,
            NameDesc
        }

        public enum FileExtensions
        {
            All,
            Mp,
            JustMpp,
            Xml
        }

        public static void ApplySort(ref List<CloudItem> originalContent, SortingLogic newSort)
        {
            //select only the folders from 'originalContent'; we want to sort folders and files separately - folders first:
            IEnumerable<CloudItem> folders = originalContent.Where(item => item.isFolder);
            // Except is a set difference using CloudItem's equality, so two files that compare
            // equal collapse into one entry, and items equal to a folder are dropped from the file
            // list.
            IEnumerable<CloudItem> files = originalContent.Except(folders);

            //sort folders and files separately - folders first:
            switch (newSort)
            {
                case SortingLogic.NameAsc:
                    // OrderBy is stable, so items with equal keys keep their order from
                    // originalContent.
                    folders = folders.OrderBy((i) => i.Name);
                    files = files.OrderBy((i) => i.Name);
                    break;
                case SortingLogic.DateDesc:
                    folders = folders.OrderByDescending((i) => i.lastEditedDate);
                    files = files.OrderByDescending((i) => i.lastEditedDate);
                    break;
                case SortingLogic.NameDesc:
                    folders = folders.OrderByDescending((i) => i.Name);
                    files = files.OrderByDescending((i) => i.Name);
                    break;
                case SortingLogic.DateAsc:
                    folders = folders.OrderBy((i) => i.lastEditedDate);
                    files = files.OrderBy((i) => i.lastEditedDate);
                    break;
            }

            //combine the folders and files for the final result wich will be fed to the list:
            originalContent = new List<CloudItem>();
            originalContent.AddRange(folders);
            originalContent.AddRange(files);
        }

        /// <summary>
        /// Returns a new SortingLogic based on the old sorting logic and the given column header clicked
        /// </summary>
        /// <param name="oldLogic"></param>
        /// <param name="clickedHeader"></param>
        /// <returns></returns>
        public static SortingLogic GetNewSortingLogic(SortingLogic oldLogic, ColumnHeaders clickedHeader)
        {
            switch(clickedHeader)
            {
                case ColumnHeaders.Name:
                    // Clicking a different column starts with that column's default direction
                    // (name ascending, date descending); clicking the same column flips the
                    // direction via GetSortingLogicToggle.
                    if (GetHeaderFromSortingLogic(oldLogic) == ColumnHeaders.DateModified)
                        return SortingLogic.NameAsc;
                    break;

                case ColumnHeaders.DateModified:
                    if (GetHeaderFromSortingLogic(oldLogic) == ColumnHeaders.Name)
                        return SortingLogic.DateDesc;
                    break;
            }

            return GetSortingLogicToggle(oldLogic);
        }

        /// <summary>
        /// Returns a fitting default SortingLogic according to the given cloud
        /// </summary>
        /// <param name="cloud"></param>
        /// <returns></returns>
        public static SortingLogic GetCloudDefaultSortingLogic(CloudStorage cloud)
        {
            switch(cloud)
            {
                case CloudStorage.OneDrive:
                case CloudStorage.SharePoint:
                    return SortingLogic.NameAsc;
                case CloudStorage.GoogleDrive:
                case CloudStorage.BaseCamp:
                case CloudStorage.Drive365:
                    return SortingLogic.DateDesc;
                case CloudStorage.Dropbox:
                    return SortingLogic.DateAsc;
                case CloudStorage.Box:
                case CloudStorage.ProjectOnline:
                    return SortingLogic.NameAsc;
            }

            // Reached only for values outside the enum, since every named member is handled above.
            return SortingLogic.NameAsc;
        }

        /// <summary>
        /// Returns, for a given key ("name" or "date") and a bool indiciating ascending (true) or descending (false), the corresponding sorting logic.
        /// </summary>
        public static SortingLogic GetSortingLogicFromKeyAndDirection(string key, bool ascending)
        {
            // Any key other than "name", in any case, is treated as date, including an unknown
            // key; a null key throws.
            if (key.ToLowerInvariant() == "name")
            {
                return ascending ? SortingLogic.NameAsc : SortingLogic.NameDesc;
            }

            return ascending ? SortingLogic.DateAsc : SortingLogic.DateDesc;
        }

        private static ColumnHeaders GetHeaderFromSortingLogic(SortingLogic slog)
        {
            switch(slog)
            {
                case SortingLogic.NameAsc:
                case SortingLogic.NameDesc:
                    return ColumnHeaders.Name;
                case SortingLogic.DateDesc:
                case SortingLogic.DateAsc:
                    return ColumnHeaders.DateModified;
            }

            // Only reachable for a value outside the enum, e.g. a cast integer.
            throw new Exception("Header could not be identified for the given sorting logic!");
        }

        /// <summary>
        /// Returns the sorting logic that equals the given sorting logic in terms of date/name but is the opposite in terms of asc/desc
        /// </summary>
        private static SortingLogic GetSortingLogicToggle(SortingLogic slog)
        {
            switch (slog)
            {
                case SortingLogic.NameAsc:
                    return SortingLogic.NameDesc;
                case SortingLogic.NameDesc:
                    return SortingLogic.NameAsc;
                case SortingLogic.DateAsc:
                    return SortingLogic.DateDesc;
                case SortingLogic.DateDesc:
                    return SortingLogic.DateAsc;
            }

            throw new Exception("Sorting logic toggle could not be identified for the given sorting logic!");
        }

        public static LinkedList<int> GetSearchMatchingIndexes(List<CloudItem> originalContent, string searchFragment, bool reverse = false)
        {
            //search loop:
            LinkedList<int> matches = new LinkedList<int>();
            int n = 0;
            foreach (CloudItem item in originalContent)
            {
                // Null items or null names never match because the null-propagated comparison
                // yields null, which is not >= 0. An empty searchFragment matches every item with
                // a non-null name.
                if (item?.Name?.IndexOf(searchFragment, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (reverse)
                    {
                        // With reverse the indexes come out highest first, e.g. matches at 1, 4, 7
                        // give 7, 4, 1.
                        matches.AddFirst(n);
                    }
                    else
                    {
                        matches.AddLast(n);
                    }
                }
                // n counts every item, including nulls, so the indexes are positions in
                // originalContent.
                n++;
            }
            return matches;
        }

        /// <summary>
        /// Returns the types of extensions (files) to show in this cloud dashboard mode
        /// </summary>
        /// <param name="saveMode"></param>
        /// <param name="dashboardConfigMode"></param>
        /// <param name="dashboardSubprojectMode"></param>
        /// <returns></returns>
        public static string[] GetExtensions(bool saveMode, bool dashboardConfigMode = false, bool dashboardSubprojectMode = false)
        {
            // Save mode only offers one extension: .xml for configuration dashboards and .mpp
            // otherwise; subproject mode is ignored when saving.
            if (saveMode)
                return GetExtensions(dashboardConfigMode ? FileExtensions.Xml : FileExtensions.JustMpp);
            else if (dashboardSubprojectMode)
                return GetExtensions(FileExtensions.Mp);
            else if (dashboardConfigMode)
                return GetExtensions(FileExtensions.Xml);
            else
                return GetExtensions(FileExtensions.All);
        }

        public static string[] GetExtensions(FileExtensions ext)
        {
            switch (ext)
            {
                case FileExtensions.All:
                    return new string[] { ".mpp", ".mpx", ".xml", ".xlsx", ".xls", ".csv" };
                case FileExtensions.Mp:
                    return new string[] { ".mpp", ".mpx" };
                case FileExtensions.Xml:
                    return new string[] { ".xml" };
            }

            // JustMpp and any value not handled above fall through to .mpp only.
            return new string[] { ".mpp" };
        }

        /// <summary>
        /// Returns the file extension the local files should be saved with normally, independent of the cloud storage.
        /// </summary>
        /// <param name="dashboardConfigMode"></param>
        /// <returns></returns>
        public static string GetSaveExtension(bool dashboardConfigMode = false)
        {
            return dashboardConfigMode ? ".xml" : ".mpp";
        }

        /// <summary>
        /// Returns the first name duplicate in the given CLoudItem list that matches the given name. If no duplicate is found, it returns null.
        /// </summary>
        /// <param name="name">name to compare</param>
        /// <param name="currentLevelContents">The list holding info about all items from the corresponding folder level</param>
        /// <param name="caseSensitive">Should case sensitity be considered for testing equality?</param>
        public static CloudItem GetNameDuplicateItem(string name, List<CloudItem> currentLevelContents, bool isFolder, bool caseSensitive = false)
        {
            foreach (CloudItem item in currentLevelContents)
            {
                // Files and folders are compared only with items of the same kind, so a file and a
                // folder may share a name.
                if (item.isFolder != isFolder)
                {
                    continue;
                }
                    
                // Throws if an item of the matching kind has a null Name.
                if (item.Name.Equals(name,
                    (caseSensitive)
                        ? StringComparison.Ordinal
                        : StringComparison.OrdinalIgnoreCase))
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Returns true if a given names is a valid file name. Else it returns false and outputs the invalid characters contained in the file name.
        /// </summary>
        public static bool ValidateFileName(string name, out string invalidChars, string originalName = null)
        {
            invalidChars = String.Empty;

            StringBuilder invalidBuilder = new StringBuilder(invalidChars);

            foreach (char c in name)
            {
                string s = c.ToString();

                // A character counts as invalid only if the original name did not already contain
                // it, so renaming an existing item keeps the characters it already had. Example:
                // originalName "a,b" lets "a,b c" pass the comma.
                if (invalidInFileNames.Contains(s)
                    &&
                    (originalName == null || !originalName.Contains(s)))
                {
                    // Found characters are separated by single spaces; a character that occurs
                    // twice is listed twice, e.g. "a;b;c" gives "; ;".
                    if (invalidBuilder.ToString() != String.Empty)
                        invalidBuilder.Append(" ");

                    invalidBuilder.Append(s);
                }
            }

            invalidChars = invalidBuilder.ToString();

            return invalidChars.Equals(String.Empty);
        }

        /// <summary>
        /// Returns true if a given names is a valid folder name. Else it returns false and outputs the invalid characters contained in the folder name or if a name is reservedName.
        /// </summary>
        public static bool ValidateFolderName(string name, CloudStorageConsumer consumer, out string invalidChars, out bool reservedName, string originalName = null)
        {
            reservedName = false;

            invalidChars = String.Empty;

            StringBuilder invalidBuilder = new StringBuilder(invalidChars);

            // Box doesn't allow for . or .. as folder name. See: https://docs.box.com/docs/naming-files-and-folders
            if (consumer is BoxConsumer)
            {
                // This check runs before the character scan, so for "." or ".." invalidChars stays
                // empty and only reservedName reports the cause.
                if (name.Equals(".") || name.Equals(".."))
                {
                    reservedName = true;
                    return false;
                }
            }

            foreach (char c in name)
            {
                string s = c.ToString();

                // Same rule as for files: characters already present in originalName are
                // tolerated.
                if (invalidInFolderNames.Contains(s)
                    &&
                    (originalName == null || !originalName.Contains(s)))
                {
                    if (invalidBuilder.ToString() != String.Empty)
                        invalidBuilder.Append(" ");

                    invalidBuilder.Append(s);
                }
            }

            invalidChars = invalidBuilder.ToString();

            return invalidChars.Equals(String.Empty);
        }

        internal static DateTime GetLastEditedDate(string lastEdited)
        {
            DateTime result = DateTime.MinValue;

            //use standard parsing (has to work with all languages):
            DateTime.TryParse(lastEdited, out result);

            return result; //will be minvalue if no parsing could be done
        }

        public static CloudStorage GetCloudStorageTypeFromCloudName(string cloudName)
        {
            // Names are matched case-insensitively without trimming, so " Box" or "One Drive"
            // throws; a null name throws as well.
            switch (cloudName.ToLowerInvariant())
            {
                case "dropbox": return CloudStorage.Dropbox;
                case "box": return CloudStorage.Box;
                case "googledrive": return CloudStorage.GoogleDrive;
                // OneDrive personal and business accounts both map to the same storage type.
                case "onedrive": case "onedrive(business)": return CloudStorage.OneDrive;
                case "sharepoint":return CloudStorage.SharePoint;
                case "projectonline": return CloudStorage.ProjectOnline;
                case "drive365": return CloudStorage.Drive365;
                case "basecamp": return CloudStorage.BaseCamp;
            }

            throw new Exception("Invalid cloud storage name!");
        }
    }
}
