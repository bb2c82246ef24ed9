/*
 * Keeps the application settings and the recently opened project list in a Settings.ini XML
 * document in the personal folder. The constructor loads that file. If loading or reading any
 * expected node fails, it writes a default document, loads again, and then derives the language
 * ID, path and name. Sincronize moves values between the document and the public fields: it reads
 * them on load, and it writes the recent-file slots and saves on change. SaveLanguage,
 * SaveQatLayout and RemoveRecentlyOpened edit the document and save through Sincronize(true),
 * while SaveOptions writes the option fields and saves the file itself.
 */
using Android.App;
using Android.Util;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Android.Util;
using System.Xml;

namespace ProjectViewer_android
{
    public class Recent
    {
        Activity parentActivity;

        /// <summary>
        /// The settings xml object
        /// </summary>
        public XmlDocument xSettings;
        /// <summary>
        /// Cached Recent element whose Count and File1..FileN attributes Sincronize reads and
        /// writes; it is set on each load.
        /// </summary>
        XmlNode xRecent;

        /// <summary>
        /// The default of 9 matches the Count and the nine File slots written by CreateXML; loading
        /// a file replaces it with that file's Count attribute.
        /// </summary>
        private int _RecentlyFileNumber = 9;
        /// <summary>
        /// Number of recently used project files
        /// </summary>
        public int RecentlyFileNumber
        {
            get
            {
                return this._RecentlyFileNumber;
            }
            set
            {
                //REDUCE THE ARRAY INDEX LIST
                if (value < items.Count)
                {
                    // Trims the list by removing the element at index value repeatedly: with 9
                    // items and value 5, excess is 4, so the items at indices 5 to 8 go and the
                    // first five stay.
                    int excess = this.items.Count - value;
                    for (int i = 0; i < excess; i++)
                    {
                        items.RemoveAt(value);
                    }
                }

                // The new count is stored even when it is larger than the list; the list is not
                // grown, and Sincronize writes empty strings to the slots beyond items.Count.
                this._RecentlyFileNumber = value;
            }
        }

        /// <summary>
        /// Recently used and opened project file list
        /// </summary>
        public List<string> items;

        /// <summary>
        /// Bool value to show warnings or not
        /// </summary>
        public bool ShowWarnings = true;

        /// <summary>
        /// Bool value to search subfolders or not
        /// </summary>      
        public bool SearchSubfolders = true;

        /// <summary>
        /// Bool value to show status bar or not
        /// </summary>  
        public bool ShowStatusBar = true;

        /// <summary>
        /// Bool value to show scrollbars or not
        /// </summary>  
        public bool ShowScrollBars = true;

        /// <summary>
        /// Bool value to show last file or not
        /// </summary>  
        public bool OpenLastFileOnStartup;

        /// <summary>
        /// Bool value to use recently used file list or not
        /// </summary>  
        public bool UseRecentlyUsedFileList = true;

        /// <summary>
        /// Bool value for view highlights
        /// </summary>  
        public bool ShowHighlight = true;

        /// <summary>
        /// Bool value for views
        /// </summary>  
        public bool is3D = true;

        /// <summary>
        /// Date display format
        /// </summary>  
        public int DateFormat = 9;

        /// <summary>
        /// Collaborate method index
        /// </summary>
        public int CollaborateMethodIndex;

        /// <summary>
        /// Collaborate URL
        /// </summary>
        public string CollaborateURL = "";

        /// <summary>
        /// Collaborate and Sharepoint URL
        /// </summary>
        public string CollaborateSharepointURL = "";

        /// <summary>
        /// Collaborate Windows user
        /// </summary>
        public bool CollaborateWindowsUser = true;

        /// <summary>
        /// Collaborate username
        /// </summary>  
        public string CollaborateUsername = "";

        /// <summary>
        /// Quick access toolbar layout
        /// </summary>  
        public string QatLayout = "";

        /// <summary>
        /// Reminder autosave duration
        /// </summary>
        public int AutosaveInterval;

        /// <summary>
        /// Folder holding Settings.ini, set once in the constructor from the personal special
        /// folder.
        /// </summary>
        string mSettingsPath;
        /// <summary>
        /// Recent constructor
        /// </summary>
        /// <param name="activity">Application activity</param>
        public Recent(Activity activity)
        {

            parentActivity = activity;
            mSettingsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // If the file is missing or malformed, or lacks a node Sincronize reads, LoadXML
            // returns false and the file is overwritten with the defaults from CreateXML before
            // loading again.
            if (!LoadXML())
            {
                CreateXML();
                LoadXML();
            }

            // Sincronize has already copied this attribute into LanguageID; this step replaces an
            // empty ID, as written by CreateXML, with 1033 so the lookups below get a number to
            // parse.
            if (xSettings.SelectSingleNode("//SETTINGS/Language").Attributes["ID"].InnerText == "")
            {
                AppActivity.LanguageID = "1033";
            }
            else
            {
                AppActivity.LanguageID = xSettings.SelectSingleNode("//SETTINGS/Language").Attributes["ID"].InnerText;
            }


            // Both lookups parse LanguageID as a culture number and fall back to English on any
            // failure, so LanguageID must be set before these two calls.
            AppActivity.LanguagePath = this.GetLanguagePath(AppActivity.LanguageID);
            AppActivity.Language = this.GetLanguage(AppActivity.LanguageID);
        }

        /// <summary>
        /// Loads the Settings.ini XML file
        /// </summary>
        /// <returns>True if the XML loaded properly otherwise false</returns>
        private bool LoadXML()
        {
            bool ok = true;
            // items is recreated before loading, so a failed load leaves an empty list rather than
            // stale entries.
            try
            {
                //Clear the existing collection
                items = new List<string>();

                xSettings = new XmlDocument();
                xSettings.Load(Path.Combine(mSettingsPath, "Settings.ini"));
                xRecent = xSettings.SelectSingleNode("//SETTINGS/Recent");
                // Reading is part of loading: any missing node or unparsable value throws inside
                // Sincronize, which returns false and makes the whole load report failure.
                ok = ok && Sincronize(false);
            }
            catch (Exception e)
            {
                // Any failure to open or parse the file, a missing file included, becomes a false
                // result for the constructor to handle.
                e.ToString(); ok = false;
            }

            return ok;
        }

        /// <summary>
        /// Creates the Settings.ini XML file
        /// </summary>
        private void CreateXML()
        {

            try
            {
                // Defaults are nine empty recent-file slots matching the Count of 9, an empty
                // language ID, and an empty Collaborate username that the next read fills from the
                // system user name.
                string xml = "<SETTINGS>";
                xml += "<Recent Count=\"9\" File1=\"\" File2=\"\" File3=\"\" File4=\"\" File5=\"\" File6=\"\" File7=\"\" File8=\"\" File9=\"\"/>";
                xml += "<OpenLastFile>false</OpenLastFile>";
                xml += "<ShowHighlight>true</ShowHighlight>";
                xml += "<ShowWarnings>true</ShowWarnings>";
                xml += "<ShowStatusBar>true</ShowStatusBar>";
                xml += "<ShowScrollBars>true</ShowScrollBars>";
                xml += "<is3D>true</is3D>";
                xml += "<DateFormat>8</DateFormat>";
                xml += "<Autosave>0</Autosave>";
                xml += "<Language ID=\"\" />";
                xml += "<Collaborate MethodIndex=\"0\" URL=\"\" WindowsUser=\"True\" Username=\"\" SharepointURL=\"\"/>";
                xml += "<QatLayout></QatLayout>";
                xml += "</SETTINGS>";
                xSettings = new XmlDocument();
                // The document is parsed from the string and saved over any existing Settings.ini;
                // exceptions are swallowed, so the constructor's second LoadXML decides what ends
                // up loaded.
                xSettings.LoadXml(xml);

                xSettings.Save(Path.Combine(mSettingsPath, "Settings.ini"));
            }
            catch (Exception d)
            {
                d.ToString();
            }

        }

        /// <summary>
        /// Get application language path
        /// </summary>
        /// <param name="id">Language ID</param>
        /// <returns>Language path</returns>       
        public string GetLanguagePath(string id)
        {
            //LANGUAGE PATH
            string path = "";

            string folder = "Languages/";
            try
            {
                // The ID must be a decimal culture number; int.Parse or CultureInfo throwing on an
                // empty, non-numeric or unknown ID sends control to the catch, which picks
                // English.
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(int.Parse(id));
                string lang = ci.TwoLetterISOLanguageName.ToLower();
                // Only the two-letter language matters, so regional variants share a file: every
                // culture whose language is fr maps to Languages/French.xml, and any language not
                // listed maps to English.
                switch (lang)
                {
                    case "en":
                        path = folder + "English";
                        break;
                    case "fr":
                        path = folder + "French";
                        break;
                    case "de":
                        path = folder + "German";
                        break;
                    case "it":
                        path = folder + "Italian";
                        break;
                    case "ja":
                        path = folder + "Japanese";
                        break;
                    case "es":
                        path = folder + "Spanish";
                        break;
                    case "ro":
                        path = folder + "Romanian";
                        break;
                    case "ru":
                        path = folder + "Russian";
                        break;
                    case "zh":
                        path = folder + "Chinese";
                        break;
                    case "cs":
                        path = folder + "Czech";
                        break;
                    case "nl":
                        path = folder + "Dutch";
                        break;
                    case "sv":
                        path = folder + "Swedish";
                        break;
                    default:
                        path = folder + "English";
                        break;
                }

                path += ".xml";
            }
            catch
            {
                path = folder + "English.xml";
            }

            return path;
        }
        /// <summary>
        /// Maps the same culture number as GetLanguagePath to a short code instead of a file path,
        /// so a culture whose language is zh gives Cn and ja gives Jp; unparsable IDs and unlisted
        /// languages give En.
        /// </summary>
        public string GetLanguage(string id)
        {
            //LANGUAGE PATH
            string path = "";
            try
            {
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(int.Parse(id));
                string lang = ci.TwoLetterISOLanguageName.ToLower();
                switch (lang)
                {
                    case "en":
                        path += "En";
                        break;
                    case "fr":
                        path += "Fr";
                        break;
                    case "de":
                        path += "De";
                        break;
                    case "it":
                        path += "It";
                        break;
                    case "ja":
                        path += "Jp";
                        break;
                    case "es":
                        path += "Es";
                        break;
                    case "ro":
                        path += "Ro";
                        break;
                    case "ru":
                        path += "Ru";
                        break;
                    case "zh":
                        path += "Cn";
                        break;
                    case "cs":
                        path += "Cz";
                        break;
                    case "nl":
                        path += "Nl";
                        break;
                    case "sv":
                        path += "Se";
                        break;
                    default:
                        path += "En";
                        break;
                }
            }
            catch
            {
                path += "En";
            }

            return path;
        }
        /// <summary>
        /// Save application language
        /// </summary>
        /// <param name="id">Language ID</param>
        public void SaveLanguage(string id)
        {
            // The attribute is set on the document, and Sincronize(true) saves the whole document
            // together with the current recent-file slots; AppActivity.LanguageID is not changed
            // here.
            xSettings.SelectSingleNode("//SETTINGS/Language").Attributes["ID"].InnerText = id;
            Sincronize(true);
        }

        /// <summary>
        /// Save the quick access toolbar layout
        /// </summary>
        /// <param name="preferredLayout">The QAT layout</param>
        public void SaveQatLayout(string preferredLayout)
        {
            // Ensure that the QatLayout node exists
            var qatLayoutNode = xSettings.SelectSingleNode("//SETTINGS/QatLayout");
            // A missing QatLayout element is created under SETTINGS so the layout persists;
            // otherwise its text is replaced.
            if (qatLayoutNode == null)
            {
                var newQatLayoutNode = xSettings.CreateElement("QatLayout");
                newQatLayoutNode.InnerText = preferredLayout;
                xSettings.SelectSingleNode("//SETTINGS").AppendChild(newQatLayoutNode);
            }
            else
            {
                qatLayoutNode.InnerText = preferredLayout;
            }

            // Saving goes through Sincronize(true), which also rewrites the recent-file slots
            // before writing the file.
            Sincronize(true);
        }

        /// <summary>
        /// Synchronizes the Settings.ini file list with array
        /// </summary>
        /// <param name="direction">True writes file list otherwise false reads file list</param>
        private bool Sincronize(bool direction)
        {
            bool ok = true;
            try
            {
                if (direction)
                {    //List[] -> XML
                    // Write direction: each slot from File1 up to RecentlyFileNumber gets the
                    // matching list entry or an empty string. With a count of 9 and three items,
                    // File1 to File3 hold the items and File4 to File9 are cleared. A slot
                    // attribute absent from the element throws, the exception is caught, and the
                    // file is not saved.
                    for (int i = 1; i <= RecentlyFileNumber; i++)
                    {  //MAX RECENTLY FILES
                        if (i <= items.Count)
                        {
                            xRecent.Attributes["File" + i.ToString()].InnerText = items[i - 1].ToString();
                        }
                        else
                        {
                            xRecent.Attributes["File" + i.ToString()].InnerText = "";
                        }
                    }
                    xSettings.Save(Path.Combine(mSettingsPath, "Settings.ini"));
                }
                else
                {  //XML[] -> List[]                 
                    // Read direction: every expected node must exist and parse; a missing element
                    // or a value that Boolean.Parse or int.Parse rejects throws, and the method
                    // returns false, which makes LoadXML fail.
                    AppActivity.LanguageID = xSettings.SelectSingleNode("//SETTINGS/Language").Attributes["ID"].InnerText;
                    OpenLastFileOnStartup = Boolean.Parse(xSettings.SelectSingleNode("//SETTINGS/OpenLastFile").InnerText.ToLower());
                    ShowHighlight = Boolean.Parse(xSettings.SelectSingleNode("//SETTINGS/ShowHighlight").InnerText.ToLower());
                    ShowWarnings = Boolean.Parse(xSettings.SelectSingleNode("//SETTINGS/ShowWarnings").InnerText.ToLower());
                    ShowScrollBars = Boolean.Parse(xSettings.SelectSingleNode("//SETTINGS/ShowScrollBars").InnerText.ToLower());
                    ShowStatusBar = Boolean.Parse(xSettings.SelectSingleNode("//SETTINGS/ShowStatusBar").InnerText.ToLower());
                    is3D = Boolean.Parse(xSettings.SelectSingleNode("//SETTINGS/is3D").InnerText.ToLower());
                    DateFormat = int.Parse(xSettings.SelectSingleNode("//SETTINGS/DateFormat").InnerText.ToLower());
                    AutosaveInterval = int.Parse(xSettings.SelectSingleNode("//SETTINGS/Autosave").InnerText.ToLower());
                    // QatLayout is optional: when the element is absent the field keeps its
                    // current value.
                    var qatLayoutNode = xSettings.SelectSingleNode("//SETTINGS/QatLayout");

                    if (qatLayoutNode != null)
                    {
                        QatLayout = qatLayoutNode.InnerText;
                    }

                    var collaborateNode = xSettings.SelectSingleNode("//SETTINGS/Collaborate");
                    CollaborateMethodIndex = int.Parse(collaborateNode.Attributes["MethodIndex"].Value); ;
                    CollaborateURL = collaborateNode.Attributes["URL"].Value;
                    CollaborateSharepointURL = collaborateNode.Attributes["SharepointURL"].Value;
                    CollaborateWindowsUser = Boolean.Parse(collaborateNode.Attributes["WindowsUser"].Value);
                    CollaborateUsername = collaborateNode.Attributes["Username"].Value;
                    if (CollaborateUsername == string.Empty)
                    {
                        string userName = System.Environment.UserName;
                        if (userName.IndexOf("\\") > 0)
                        {
                            userName = userName.Substring(userName.LastIndexOf("\\") + 1);
                        }

                        CollaborateUsername = userName;
                    }
                    // Count is read before the slots so the loop below knows how many File
                    // attributes to read; the setter's trimming has no lasting effect because the
                    // list is cleared next.
                    RecentlyFileNumber = System.Convert.ToInt32(xRecent.Attributes["Count"].Value);

                    this.items.Clear();
                    // Empty slots are skipped, so gaps close up: File1=a, File2 empty and File3=b
                    // give the list [a, b]. A slot attribute missing for any index up to Count
                    // throws and fails the load.
                    for (int i = 1; i <= RecentlyFileNumber; i++)
                    {  //MAX FILES
                        string file = xRecent.Attributes["File" + i.ToString()].Value;
                        if (file != "")
                        {
                            this.items.Add(file);
                        }
                    }

                    //Windows User name
                    if (collaborateNode.Attributes["Username"].Value == string.Empty)
                    {
                        collaborateNode.Attributes["Username"].Value = CollaborateUsername;
                        xSettings.Save(Path.Combine(mSettingsPath, "Settings.ini"));
                    }
                }
            }
            catch
            {
                ok = false;
            }

            return ok;
        }

        /// <summary>
        /// Removes the selected project from the "recently opened project list"
        /// </summary>
        /// <param name="project">The selected project to remove from the list</param>
        public void RemoveRecentlyOpened(ProjectViewer_android.Classes.Utils.OpenedProject project)
        {
            // List.Remove drops only the first entry equal to the project's string form; the file
            // is rewritten only when the count shows something was removed.
            int count = this.items.Count;
            this.items.Remove(project.ToString());

            if (count != this.items.Count)
            {
                this.Sincronize(true);
            }
        }

        /// <summary>
        /// Saves the options to settings.ini
        /// </summary>
        public void SaveOptions()
        {
            // Booleans are stored as True or False; the loader lowercases them and Boolean.Parse
            // accepts the result. The language and the File slot values are not touched here.
            xSettings.SelectSingleNode("//SETTINGS/OpenLastFile").InnerText = OpenLastFileOnStartup.ToString();
            xSettings.SelectSingleNode("//SETTINGS/ShowHighlight").InnerText = ShowHighlight.ToString();
            xSettings.SelectSingleNode("//SETTINGS/ShowWarnings").InnerText = ShowWarnings.ToString();
            xSettings.SelectSingleNode("//SETTINGS/ShowStatusBar").InnerText = ShowStatusBar.ToString();
            xSettings.SelectSingleNode("//SETTINGS/ShowScrollBars").InnerText = ShowScrollBars.ToString();
            xSettings.SelectSingleNode("//SETTINGS/is3D").InnerText = is3D.ToString();
            xSettings.SelectSingleNode("//SETTINGS/DateFormat").InnerText = DateFormat.ToString();
            xSettings.SelectSingleNode("//SETTINGS/Autosave").InnerText = AutosaveInterval.ToString();
            // Only the count is stored here, without rewriting the File slots. Any File attribute
            // missing up to the count is added empty so the next load can read every slot.
            var recentNode = xSettings.SelectSingleNode("//SETTINGS/Recent");
            for (int i = 1; i <= RecentlyFileNumber; i++)
            {
                if (recentNode.Attributes["File" + i.ToString()] == null)
                {
                    recentNode.Attributes.Append(xSettings.CreateAttribute("File" + i.ToString()));
                }
            }
            xSettings.SelectSingleNode("//SETTINGS/Recent").Attributes["Count"].Value = RecentlyFileNumber.ToString();

            var qatLayoutNode = xSettings.SelectSingleNode("//SETTINGS/QatLayout");
            if (qatLayoutNode != null)
            {
                qatLayoutNode.InnerText = QatLayout;
            }

            // An absent SharepointURL attribute is added first because the assignment below
            // indexes it directly; the other Collaborate attributes must already exist.
            var collaborateNode = xSettings.SelectSingleNode("//SETTINGS/Collaborate");
            if (collaborateNode.Attributes["SharepointURL"] == null)
            {
                collaborateNode.Attributes.Append(xSettings.CreateAttribute("SharepointURL"));
            }

            collaborateNode.Attributes["MethodIndex"].InnerText = CollaborateMethodIndex.ToString();
            collaborateNode.Attributes["URL"].Value = CollaborateURL;
            collaborateNode.Attributes["SharepointURL"].Value = CollaborateSharepointURL;
            collaborateNode.Attributes["WindowsUser"].Value = CollaborateWindowsUser.ToString();
            collaborateNode.Attributes["Username"].Value = CollaborateUsername;
            xSettings.Save(Path.Combine(mSettingsPath, "Settings.ini"));
        }

        /// <summary>
        /// Gets the default currency for a users computer
        /// </summary>
        private string GetDefaultCurrency()
        {
            // This index is returned when the current culture gives no region or its currency code
            // is not found in CURRENCIES.
            int index = 16;

            try
            {
                // The region comes from the current culture's name; RegionInfo throws for names it
                // cannot map to a region, and the empty catch turns that into the default index.
                string ccy = new System.Globalization.RegionInfo(System.Globalization.CultureInfo.CurrentCulture.ToString()).ISOCurrencySymbol;
                // Linear search for the first exact match of the three-letter ISO currency code;
                // the matching index is returned as a string.
                for (int i = 0; i < ValdeTra.Mpp.CurrencySettings.CURRENCIES.Length; i++)
                {
                    if (ccy == ValdeTra.Mpp.CurrencySettings.CURRENCIES[i])
                    {
                        index = i;
                        break;
                    }
                }
            }
            catch
            { }

            return index.ToString();
        }


    }
}
