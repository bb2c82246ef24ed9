// Stand-in for the Project Online / Project Server calls that ProjectConsumer makes on a site:
// _api/ProjectServer (projects, custom fields, add, check-out, draft update, publish, delete,
// draft and published entity collections), _api/$batch (draft adds and updates, reads of
// deferred entities) and _vti_bin/client.svc/ProcessQuery. A project is kept as one JSON file
// (its properties and its tasks, links, resources and assignments) under projectonline/. Publish
// only checks the project in; the values are served as they were saved (no scheduling), with what
// the server fills in: a task's default constraint and a summary's dates and duration.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace CloudServices
{
    public partial class CloudServer
    {
        private static readonly string[] Collections = { "Tasks", "TaskLinks", "ProjectResources", "Assignments" };

        private void ProjectServer(Call call, string siteUrl, string rest)
        {
            var api = siteUrl + "/_api/ProjectServer/";
            Match m;
            lock (fileLock)
            {
                // Every ProcessQuery call gets the same header object with no results, whatever
                // queries its body holds, and the CustomFields list below is always empty; the
                // real client.svc answers each query in the body, and the real CustomFields call
                // lists the site's custom fields.
                if (rest == "/_vti_bin/client.svc/ProcessQuery")
                    call.Json(new JArray(new JObject(new JProperty("SchemaVersion", "15.0.0.0"), new JProperty("LibraryVersion", "16.0.0.0"), new JProperty("ErrorInfo", null))));
                else if (rest == "/_api/$batch")
                    Batch(call, siteUrl);
                else if (rest == "/_api/ProjectServer/CustomFields")
                    call.Json(D(new JObject(new JProperty("results", new JArray()))));
                else if (rest == "/_api/ProjectServer/Projects" && call.Method == "GET")
                    call.Json(D(new JObject(new JProperty("results", new JArray(Directory.GetFiles(ProjectsFolder(), "*.json").Select(f => ProjectEntity(api, JObject.Parse(File.ReadAllText(f)))))))));
                else if (rest == "/_api/ProjectServer/Projects/Add" && call.Method == "POST")
                {
                    var info = (JObject)JObject.Parse(call.BodyText)["parameters"];
                    var id = info["Id"].ToString();
                    var summary = new JObject(new JProperty("Id", Guid.NewGuid().ToString()), new JProperty("Name", info["Name"]), new JProperty("IsSummary", true));
                    var project = new JObject(
                        new JProperty("Id", id), new JProperty("Name", info["Name"]), new JProperty("StartDate", info["Start"]),
                        new JProperty("Description", info["Description"]), new JProperty("IsCheckedOut", false),
                        new JProperty("SummaryTask", summary),
                        Collections.Select(c => new JProperty(c, new JArray())));
                    SaveProject(project);
                    call.Json(D(ProjectEntity(api, project)));
                }
                else if ((m = Regex.Match(rest, @"^/_api/ProjectServer/Projects\('([^']+)'\)(/Draft)?(/.*)?$")).Success)
                    Project(call, api, m.Groups[1].Value, m.Groups[3].Value);
                else
                    throw new NotFoundException();
            }
        }

        /// <summary>
        /// One project: its properties, its actions and its entity collections.
        /// </summary>
        private void Project(Call call, string api, string id, string rest)
        {
            var file = Path.Combine(ProjectsFolder(), id + ".json");
            if (!File.Exists(file)) throw new NotFoundException();
            var project = JObject.Parse(File.ReadAllText(file));
            switch (rest)
            {
                // A PATCH is merged and saved whether or not the project is checked out, whereas
                // Project Online refuses draft changes to a project that is not checked out.
                case "":
                    if (call.Method == "PATCH") Merge(project, call.BodyJson);
                    SaveProject(project);
                    call.Json(D(ProjectEntity(api, project)));
                    return;
                // checkOut only sets the flag and answers with the same entity that ProjectEntity
                // builds, typed PS.PublishedProject, where Project Online returns the draft
                // project.
                case "/checkOut":
                    project["IsCheckedOut"] = true;
                    SaveProject(project);
                    call.Json(D(ProjectEntity(api, project)));
                    return;
                // The job that QueueJob hands back is already at 100 percent, so a client that
                // waits on it returns at once, unlike Project Online, where publishing queues a
                // job that runs later.
                case "/publish(true)":
                    project["IsCheckedOut"] = false;
                    SaveProject(project);
                    call.Json(D(QueueJob()));
                    return;
                // The project file is removed at once, before the finished job is returned;
                // Project Online deletes through a queued job instead.
                case "/deleteObject":
                    File.Delete(file);
                    call.Json(D(QueueJob()));
                    return;
            }
            var collection = rest.TrimStart('/');
            if (call.Method == "GET" && Collections.Contains(collection))
                call.Json(D(new JObject(new JProperty("results", new JArray(project[collection].Select(e => Entity(api, project, collection, (JObject)e)))))));
            else if (call.Method == "GET" && collection == "ProjectSummaryTask")
                call.Json(D(Entity(api, project, "Tasks", (JObject)project["SummaryTask"])));
            else
                throw new NotFoundException();
        }

        /// <summary>
        /// A change set of draft adds and updates, or reads of deferred entities; every part is
        /// answered in order.
        /// </summary>
        private void Batch(Call call, string siteUrl)
        {
            var api = siteUrl + "/_api/ProjectServer/";
            var boundary = "batchresponse_" + Guid.NewGuid().ToString("N");
            var answer = new StringBuilder();
            foreach (Match part in Regex.Matches(call.BodyText, @"(POST|PATCH|GET) (\S+) HTTP/1\.1\r\n(?:[^\r\n]+\r\n)*\r\n([^\r\n]*)"))
            {
                var url = part.Groups[2].Value;
                var body = part.Groups[3].Value;
                var m = Regex.Match(url, @"/_api/ProjectServer/Projects\('([^']+)'\)(?:/Draft)?/(.+)$");
                var file = Path.Combine(ProjectsFolder(), m.Groups[1].Value + ".json");
                if (!m.Success || !File.Exists(file)) throw new NotFoundException();
                var project = JObject.Parse(File.ReadAllText(file));
                var json = body.StartsWith("{") ? JObject.Parse(body) : null;
                var result = json == null || json["parameters"] == null && !part.Groups[1].Value.Equals("PATCH")
                    ? Deferred(api, project, m.Groups[2].Value)
                    : DraftChange(project, m.Groups[2].Value, json);
                SaveProject(project);
                answer.Append("--" + boundary + "\r\nContent-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\nHTTP/1.1 200 OK\r\nContent-Type: application/json;odata=verbose;charset=utf-8\r\n\r\n");
                answer.Append(D(result).ToString(Newtonsoft.Json.Formatting.None) + "\r\n");
            }
            answer.Append("--" + boundary + "--\r\n");
            call.Text(answer.ToString(), 200, "multipart/mixed; boundary=" + boundary);
        }

        /// <summary>
        /// Adds ("Tasks/Add" with its creation parameters) and updates ("Tasks('id')") of draft
        /// entities.
        /// </summary>
        private static JObject DraftChange(JObject project, string path, JObject json)
        {
            var add = Regex.Match(path, @"^(\w+)/Add$");
            if (add.Success)
            {
                var entity = (JObject)json["parameters"];
                ((JArray)project[add.Groups[1].Value]).Add(entity);
                return entity;
            }
            var update = Regex.Match(path, @"^(\w+)\('([^']+)'\)$");
            var target = ((JArray)project[update.Groups[1].Value]).Cast<JObject>().FirstOrDefault(e => e["Id"].ToString() == update.Groups[2].Value);
            if (target == null) throw new NotFoundException();
            Merge(target, json);
            return target;
        }

        /// <summary>
        /// A deferred entity: a task's parent, a link's start or end, an assignment's task or
        /// resource, or the project's summary task.
        /// </summary>
        private static JObject Deferred(string api, JObject project, string path)
        {
            var summary = (JObject)project["SummaryTask"];
            if (path == "ProjectSummaryTask") return Entity(api, project, "Tasks", summary);
            var m = Regex.Match(path, @"^(\w+)\('([^']+)'\)/(\w+)$");
            if (!m.Success) throw new NotFoundException();
            var owner = Find(project, m.Groups[1].Value, m.Groups[2].Value);
            switch (m.Groups[3].Value)
            {
                case "Parent":
                    var parentId = owner["ParentId"]?.ToString();
                    return Entity(api, project, "Tasks", Find(project, "Tasks", parentId) ?? summary);
                case "Start": return Entity(api, project, "Tasks", Find(project, "Tasks", owner["StartId"].ToString()));
                case "End": return Entity(api, project, "Tasks", Find(project, "Tasks", owner["EndId"].ToString()));
                case "Task": return Entity(api, project, "Tasks", Find(project, "Tasks", owner["TaskId"].ToString()));
                case "Resource": return Entity(api, project, "ProjectResources", Find(project, "ProjectResources", owner["ResourceId"].ToString()));
                default: throw new NotFoundException();
            }
        }

        private static JObject Find(JObject project, string collection, string id)
        {
            return ((JArray)project[collection]).Cast<JObject>().FirstOrDefault(e => e["Id"].ToString() == id);
        }

        /// <summary>
        /// An entity as the service sends it: its values, its uri and its deferred references; a
        /// task also gets its outline level and whether it is a summary.
        /// </summary>
        private static JObject Entity(string api, JObject project, string collection, JObject stored)
        {
            if (stored == null) throw new NotFoundException();
            var uri = api + "Projects('" + project["Id"] + "')/" + collection + "('" + stored["Id"] + "')";
            var entity = (JObject)stored.DeepClone();
            entity["__metadata"] = new JObject(new JProperty("uri", uri));
            if (collection == "Tasks")
                Schedule(project, entity, stored == project["SummaryTask"] ? null : stored["Id"].ToString());
            if (collection == "Tasks" && stored != project["SummaryTask"])
            {
                var tasks = ((JArray)project["Tasks"]).Cast<JObject>().ToList();
                int level = 1;
                for (var parent = Find(project, "Tasks", stored["ParentId"]?.ToString()); parent != null; parent = Find(project, "Tasks", parent["ParentId"]?.ToString()))
                    level++;
                entity["OutlineLevel"] = level;
                entity["IsSummary"] = tasks.Any(t => t["ParentId"]?.ToString() == stored["Id"].ToString());
                entity["Parent"] = Ref(uri + "/Parent");
            }
            else if (collection == "TaskLinks")
            {
                entity["Start"] = Ref(uri + "/Start");
                entity["End"] = Ref(uri + "/End");
            }
            else if (collection == "Assignments")
            {
                entity["Task"] = Ref(uri + "/Task");
                entity["Resource"] = Ref(uri + "/Resource");
            }
            return entity;
        }

        /// <summary>
        /// What the server fills in on a task: as soon as possible when it has no constraint and,
        /// on an automatic summary (the project's summary over the top tasks), the start and
        /// finish of its subtasks and the working time between them on the server's standard
        /// calendar (Monday to Friday, 8-12 and 13-17).
        /// </summary>
        private static void Schedule(JObject project, JObject entity, string id)
        {
            if (entity["ConstraintType"] == null) entity["ConstraintType"] = 1;
            var subtasks = ((JArray)project["Tasks"]).Cast<JObject>().Where(t => t["ParentId"]?.ToString() == id).Select(t =>
            {
                var subtask = (JObject)t.DeepClone();
                Schedule(project, subtask, t["Id"].ToString());
                return subtask;
            }).Where(t => t["Start"] != null && t["Finish"] != null).ToList();
            if (subtasks.Count == 0 || (bool?)entity["IsManual"] == true) return;
            var start = subtasks.Min(t => (DateTime)t["Start"]);
            var finish = subtasks.Max(t => (DateTime)t["Finish"]);
            double hours = 0;
            for (var day = start.Date; day <= finish; day = day.AddDays(1))
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                    foreach (var (from, to) in new[] { (8, 12), (13, 17) })
                        hours += Math.Max(0, Math.Min(finish.Ticks, day.AddHours(to).Ticks) - Math.Max(start.Ticks, day.AddHours(from).Ticks)) / (double)TimeSpan.TicksPerHour;
            entity["Start"] = start;
            entity["Finish"] = finish;
            entity["DurationTimeSpan"] = XmlConvert.ToString(TimeSpan.FromHours(hours));
        }

        private static JObject Ref(string uri)
        {
            return new JObject(new JProperty("__deferred", new JObject(new JProperty("uri", uri))));
        }

        /// <summary>
        /// The project's properties, with its collections and summary task deferred.
        /// </summary>
        private static JObject ProjectEntity(string api, JObject project)
        {
            var uri = api + "Projects('" + project["Id"] + "')";
            var entity = new JObject(project.Properties().Where(p => p.Value.Type != JTokenType.Array && p.Name != "SummaryTask").Select(p => new JProperty(p.Name, p.Value)));
            entity["__metadata"] = new JObject(new JProperty("uri", uri), new JProperty("type", "PS.PublishedProject"));
            foreach (var collection in Collections) entity[collection] = Ref(uri + "/" + collection);
            entity["ProjectSummaryTask"] = Ref(uri + "/ProjectSummaryTask");
            return entity;
        }

        private static JObject QueueJob()
        {
            return new JObject(new JProperty("Id", Guid.NewGuid().ToString()), new JProperty("PercentComplete", 100), new JProperty("JobState", 4));
        }

        private static void Merge(JObject target, JObject changes)
        {
            foreach (var p in changes.Properties().Where(p => !p.Name.StartsWith("__")))
                target[p.Name] = p.Value;
        }

        private string ProjectsFolder()
        {
            var folder = Path.Combine(Folder, "projectonline");
            Directory.CreateDirectory(folder);
            return folder;
        }

        private void SaveProject(JObject project)
        {
            File.WriteAllText(Path.Combine(ProjectsFolder(), project["Id"] + ".json"), project.ToString());
        }
    }
}
