using Android.Net;
using Newtonsoft.Json.Linq;

namespace ProjectViewer_android.Classes.Utils
{
    /// <summary>
    /// A recently opened project, stored as JSON in the recent list.
    /// </summary>
    public class OpenedProject
    {
        public Uri fileUri;
        public string title, filePath, location, cloudId;
        public int imageId;


        /// <summary>
        /// This class represents an opened project
        /// </summary>
        /// <param name="title">title of the project</param>
        /// <param name="filePath">path to the project</param>
        /// <param name="imageId">id of the image of project</param>
        /// <param name="location">type of storage we found the project in</param>
        /// <param name="id">id of the project in cloud storage</param>
        public OpenedProject(string title = "", string filePath = "", string location = "", int imageId = 0, string id = "", Uri fileUri = null)
        {
            this.title = title;
            this.location = location;
            this.imageId = imageId;
            this.cloudId = id;
            // When a Uri is given, its string form replaces the filePath argument.
            if (fileUri != null)
            {
                this.fileUri = Uri.Parse(fileUri.ToString());
                this.filePath = fileUri.ToString();
            }
            else
                this.filePath = filePath;

            if (location.Equals("device") && fileUri == null)
                this.fileUri = Uri.Parse(filePath);
        }

        /// <summary>
        /// Creates an OpenedProject from a JSON string
        /// </summary>
        /// <param name="item">string to create from</param>
        public OpenedProject(string item)
        {
            JObject json = JObject.Parse(item);
            this.location = json.Value<string>("location");
            this.filePath = json.Value<string>("filePath");
            this.title = json.Value<string>("fileName");
            this.imageId = json.Value<int>("imageId");
            this.cloudId = json.Value<string>("cloudId");
            if (location.Equals("device"))
                fileUri = Uri.Parse(filePath);
        }

        /// <summary>
        /// Converts this object to JSON
        /// </summary>
        /// <returns>JSON string representing this object</returns>
        public string ToJson()
        {
            // Key names must match the JSON constructor, or saved entries will not load back.
            JObject json = new JObject
            {
                ["location"] = location,
                ["filePath"] = filePath,
                ["fileName"] = title,
                ["imageId"] = imageId,
                ["cloudId"] = cloudId
            };
            return json.ToString();
        }

        /// <summary>
        /// Returns JSON, so ToString output can be passed back to the string constructor.
        /// </summary>
        public override string ToString()
        {
            return this.ToJson();
        }
    }
}
