/*
 * Models project data for resources, task links, assignments, custom fields and lookup tables, and
 * builds a SharePoint client-query request that writes custom field values back. Each collection's
 * Update parses a response shaped as {"d":{"results":[...]}} into a fresh typed list and swallows
 * any exception. Draft types register themselves with a DraftProject in their constructors. The
 * link and assignment creation-information types also add themselves to the project's ItemsCreate.
 * CSOM reads a DraftProject's enabled tasks and resources and emits, in order, a check-out,
 * GetByGuid lookups, SetCustomFieldValue calls and a publish.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using ValdeTra;
using System.Dynamic;

namespace PrinoZa
{
    public partial class ProjectConsumer : SharepointConsumer
    {
        #region Project Resources

        public partial class ProjectResources : ClientCollection
        {
            /// <summary>
            /// Filled only by Update. Rows sit in response order, and that order is what the Custom
            /// pass below uses to pair them.
            /// </summary>
            internal List<PublishedResource> Items;

            /// <summary>
            /// Runs two parses of the same JSON. The typed pass fills Items. The dynamic pass
            /// copies every "Custom_..." column of row i into Items[i].Custom.
            /// </summary>
            public override void Update(string json)
            {
                // A new list on every call, so rows from an earlier response never carry over. Any
                // exception lands in the empty catch, which keeps only the rows added before it.
                Items = new List<PublishedResource>();

                try
                {
                    // If "d" is missing, the indexer returns null and the next index throws. The
                    // outer catch takes that, and Items stays empty.
                    var jArray = JObject.Parse(json)["d"]["results"];

                    JsonConvert.PopulateObject(jArray.ToString(), Items, js);

                    ExpandoObjectConverter converter = new ExpandoObjectConverter();

                    // ExpandoObjectConverter turns JSON objects into ExpandoObject, which is an
                    // IDictionary<string, object>, and arrays into lists. That is what lets the
                    // loop below read raw column names and values.
                    dynamic dynamicData = JsonConvert.DeserializeObject<ExpandoObject>(json, converter);

                    // Pairs the dynamic rows with Items by position. Both passes read the same
                    // array, so row 0 of results fills Items[0].Custom.
                    int i = 0;
                    foreach (IDictionary<string, object> item in dynamicData.d.results) //dynamic
                    {
                        var res = Items[i++];
                        // Replaced for every row, so a row with no "Custom_" columns ends with an
                        // empty dictionary rather than null.
                        res.Custom = new Dictionary<string, object>();
                        foreach (KeyValuePair<string, object> p in item)
                        {
                            if (p.Key.StartsWith("Custom_"))
                            {
                                // Keys are expected as at least three underscore-separated parts;
                                // the middle part is dropped, so "Custom_x_y" is stored as
                                // "Custom_y". A key with only one underscore is skipped.
                                string[] bfr = p.Key.Split("_".ToCharArray());
                                // A nested object value is taken to be a multi-value wrapper and
                                // only its first entry in "results" is kept. A column whose
                                // "results" array is empty, or whose key reduces to a "Custom_..."
                                // name already added, is skipped; the other columns and rows keep theirs.
                                try { res.Custom.Add(bfr[0] + "_" + bfr[2], p.Value is IDictionary<string, object> ? ((dynamic)p.Value).results[0] : p.Value); } catch { }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        public class DraftResource : ProjectResource
        {
            /// <summary>
            /// CSOM.Init picks resources by this flag. A resource with no custom values sends
            /// nothing, and neither does one whose Custom was never set.
            /// </summary>
            internal bool Enabled { get { return Custom != null && Custom.Count > 0; } }
            /// <summary>
            /// Id and Name are excluded from JSON. They are copied from CreationInformation in the
            /// constructor instead.
            /// </summary>
            [JsonIgnore]
            public Guid Id { get; set; }
            [JsonIgnore]
            public string Name { get; set; }
            /// <summary>
            /// Building the object also registers it. It is added to the project's ProjectResources
            /// and ItemsUpdate, so constructing it twice adds two entries.
            /// </summary>
            public DraftResource(DraftProject _project, string _name)
            {
                CreationInformation = new ProjectResourceCreationInformation(_project, _name);
                Id = CreationInformation.Id;
                Name = CreationInformation.Name;
                // Guid.ToString() uses the hyphenated form, giving for example
                // ProjectResources('3f2a...-...'). The endpoint addresses this resource by its Id.
                Endpoint = "ProjectResources('" + this.Id.ToString() + "')";
                _project.ProjectResources.Add(this);
                _project.ItemsUpdate.Add(this);
            }
        }

        public class PublishedResource : ProjectResource
        {
            /// <summary>
            /// Unlike DraftResource, Id and Name here carry no JsonIgnore, so the typed pass in
            /// ProjectResources.Update fills them.
            /// </summary>
            public Guid Id { get; set; }
            public string Name { get; set; }
        }

        #endregion

        #region Project Links

        public class ProjectLinkCreationInformation : ClientObject
        {
            public Guid Id { get; set; }
            public DependencyType DependencyType { get; set; }
            public Guid EndId { get; set; }
            public Guid StartId { get; set; }
            /// <summary>
            /// Creates a fresh Id and points the object at the "TaskLinks/Add" endpoint with IsNew
            /// set. It enqueues itself on the project's ItemsCreate, so the caller does not add it
            /// again.
            /// </summary>
            public ProjectLinkCreationInformation(DraftProject _project, Guid _startId, Guid _endId, DependencyType _type)
            {
                Id = Guid.NewGuid();
                StartId = _startId;
                EndId = _endId;
                DependencyType = _type;
                Endpoint = "TaskLinks/Add";
                IsNew = true;
                _project.ItemsCreate.Add(this);
            }
        }

        public class ProjectLink : ClientObject
        {
            /// <summary>
            /// Excluded from JSON, as is Id below. Both are set only by code such as DraftLink's
            /// constructor and are not read from responses.
            /// </summary>
            [JsonIgnore]
            public ProjectLinkCreationInformation CreationInformation { get; set; }
            [JsonIgnore]
            public Guid Id { get; set; }
            public DependencyType DependencyType { get; set; }
        }

        public class DraftLink : ProjectLink
        {
            public DraftTask End { get; set; }

            public DraftTask Start { get; set; }


            /// <summary>
            /// The int is cast straight to DependencyType with no range check. Any integer passes
            /// through as an enum value.
            /// </summary>
            public DraftLink(DraftProject _project, DraftTask _start, DraftTask _end, int _type)
            {
                CreationInformation = new ProjectLinkCreationInformation(_project, _start.Id, _end.Id, (DependencyType)_type);
                Id = CreationInformation.Id;
                DependencyType = CreationInformation.DependencyType;
                Start = _start;
                End = _end;
                Endpoint = "TaskLinks('" + this.Id.ToString() + "')";
                // The link goes only into TaskLinks, not ItemsUpdate. Its creation goes through
                // ItemsCreate via ProjectLinkCreationInformation.
                _project.TaskLinks.Add(this);
            }
        }

        public class PublishedLink : ProjectLink
        {
            public PublishedTask End { get; set; }
            public PublishedTask Start { get; set; }
        }

        public class ProjectLinks : ClientCollection
        {
            internal List<PublishedLink> Items;

            /// <summary>
            /// Same parse as the other collections. A fresh list is filled from d.results, and any
            /// exception leaves it empty or partly filled.
            /// </summary>
            public override void Update(string json)
            {
                Items = new List<PublishedLink>();

                try
                {
                    var jArray = JObject.Parse(json)["d"]["results"];

                    JsonConvert.PopulateObject(jArray.ToString(), Items, js);
                }
                catch
                {
                }
            }
        }

        #endregion

        #region Project Assignments

        public class ProjectAssignmentCreationInformation : ClientObject
        {
            public DateTime Finish { get; set; }
            public Guid Id { get; set; }
            public string Notes { get; set; }
            public Guid ResourceId { get; set; }
            public DateTime Start { get; set; }
            public Guid TaskId { get; set; }

            /// <summary>
            /// Only TaskId and ResourceId are set here. Start, Finish and Notes keep their defaults
            /// (DateTime.MinValue and null) unless the caller sets them. The object queues itself
            /// on ItemsCreate.
            /// </summary>
            public ProjectAssignmentCreationInformation(DraftProject _project, Guid _taskId, Guid _resourceId)
            {
                Id = Guid.NewGuid();
                TaskId = _taskId;
                ResourceId = _resourceId;
                Endpoint = "Assignments/Add";
                IsNew = true;
                _project.ItemsCreate.Add(this);
            }
        }

        /// <summary>
        /// Field set for one assignment. Durations appear twice, as a string (Work, ActualWork,
        /// BaselineWork and so on) and a TimeSpan twin. Nothing here keeps each pair in step.
        /// </summary>
        public class ProjectAssignment : ClientObject
        {
            [JsonIgnore]
            public ProjectAssignmentCreationInformation CreationInformation { get; set; }

            public bool IsOverAllocated { get; set; }
            public bool IsPublished { get; set; }
            public bool IsResponsePending { get; set; }
            public bool IsUpdateNeeded { get; set; }

            public string LevelingDelay { get; set; }
            public TimeSpan LevelingDelayTimeSpan { get; set; }

            public DateTime Modified { get; set; }
            public bool IsConfirmed { get; set; }

            public double OvertimeCost { get; set; }
            public double RemainingOvertimeCost { get; set; }

            public DateTime Resume { get; set; }

            public double ScheduleCostVariance { get; set; }

            public DateTime Start { get; set; }

            public string StartVariance { get; set; }
            public TimeSpan StartVarianceTimeSpan { get; set; }

            public DateTime Stop { get; set; }

            public double RemainingCost { get; set; }

            public string WorkVariance { get; set; }
            public string FinishVariance { get; set; }
            public double ActualCostWorkPerformed { get; set; }

            public double ActualOvertimeCost { get; set; }
            public double BaselineCost { get; set; }
            public double BaselineCostPerUse { get; set; }
            public DateTime BaselineFinish { get; set; }
            public DateTime BaselineStart { get; set; }

            public TimeSpan FinishVarianceTimeSpan { get; set; }

            public string BaselineWork { get; set; }

            public double BudgetedCostWorkPerformed { get; set; }
            public double BudgetedCostWorkScheduled { get; set; }
            public double CostVariance { get; set; }
            public double CostVarianceAtCompletion { get; set; }
            public DateTime Created { get; set; }
            public double CurrentCostVariance { get; set; }

            public TimeSpan BaselineWorkTimeSpan { get; set; }
            public TimeSpan WorkVarianceTimeSpan { get; set; }

            public bool IsWorkResource { get; set; }

            public string Notes { get; set; }

            public int PercentWorkComplete { get; set; }

            public string RegularWork { get; set; }
            public TimeSpan RegularWorkTimeSpan { get; set; }

            public string RemainingWork { get; set; }
            public TimeSpan RemainingWorkTimeSpan { get; set; }

            public double ResourceCapacity { get; set; }

            public DateTime Finish { get; set; }

            public double ActualCost { get; set; }
            public DateTime ActualFinish { get; set; }

            public string Work { get; set; }

            public DateTime ActualStart { get; set; }

            public TimeSpan ActualWorkTimeSpan { get; set; }

            public double Cost { get; set; }

            public string ActualWork { get; set; }

            public TimeSpan WorkTimeSpan { get; set; }
        }

        public class ProjectAssignments : ClientCollection
        {
            internal List<PublishedAssignment> Items;

            /// <summary>
            /// Fills a fresh list from d.results; any failure is swallowed.
            /// </summary>
            public override void Update(string json)
            {
                Items = new List<PublishedAssignment>();

                try
                {
                    var jArray = JObject.Parse(json)["d"]["results"];

                    JsonConvert.PopulateObject(jArray.ToString(), Items, js);
                }
                catch
                {
                }
            }
        }

        public class DraftAssignment : ProjectAssignment
        {
            [JsonIgnore]
            public Guid Id { get; set; }
            [JsonIgnore]
            public DraftResource Resource { get; set; }
            [JsonIgnore]
            public DraftTask Task { get; set; }

            /// <summary>
            /// Links the assignment to the given task and resource by their Ids. It adds the
            /// assignment to the project's Assignments and ItemsUpdate, and the creation
            /// information adds itself to ItemsCreate.
            /// </summary>
            public DraftAssignment(DraftProject _project, DraftTask _task, DraftResource _res)
            {
                CreationInformation = new ProjectAssignmentCreationInformation(_project, _task.Id, _res.Id);
                Id = CreationInformation.Id;
                Task = _task;
                Resource = _res;
                Endpoint = "Assignments('" + this.Id.ToString() + "')";
                _project.Assignments.Add(this);
                _project.ItemsUpdate.Add(this);
            }
        }

        public class PublishedAssignment : ProjectAssignment
        {
            public Guid Id { get; set; }
            public PublishedResource Resource { get; set; }
            public PublishedTask Task { get; set; }
        }

        #endregion

        #region Project Custom Fields

        public class ProjectCustomField : ClientObject
        {
            /// <summary>
            /// Excluded from JSON and starts at 0.
            /// </summary>
            [JsonIgnore]
            public int fieldId = 0;
            public ProjectLookupTable LookupTable { get; set; }
            public ProjectEntityType EntityType { get; set; }
            public CustomFieldType FieldType { get; set; }
            public CustomFieldRollupType RollupType { get; set; }
            public string Name { get; set; }
            public Guid LookupDefaultValue { get; set; }
            public bool LookupAllowMultiSelect { get; set; }
            public bool IsWorkflowControlled { get; set; }
            public bool IsRequired { get; set; }
            public bool IsMultilineText { get; set; }
            public bool RollsDownToAssignments { get; set; }
            public bool IsEditableInVisibility { get; set; }
            public Guid Id { get; set; }
            public string Formula { get; set; }
            public string Description { get; set; }
            public Guid AppAlternateId { get; set; }
            public string InternalName { get; set; }
        }

        public class ProjectCustomFields : ClientCollection
        {
            internal List<ProjectCustomField> Items;

            /// <summary>
            /// Fills a fresh list from d.results; any failure is swallowed.
            /// </summary>
            public override void Update(string json)
            {
                Items = new List<ProjectCustomField>();

                try
                {
                    var jArray = JObject.Parse(json)["d"]["results"];

                    JsonConvert.PopulateObject(jArray.ToString(), Items, js);
                }
                catch
                {
                }
            }
        }

        public class ProjectEntityType : ClientObject
        {
            public string Name { get; set; }
            public Guid ID { get; set; }
        }

        #endregion

        #region Project Lookup Tables
        public class ProjectLookupTable : ClientObject
        {
            public Guid AppAlternateId { get; set; }
            public ProjectLookupEntries Entries { get; set; }
            public CustomFieldType FieldType { get; set; }
            public Guid Id { get; set; }
            public string Name { get; set; }
            public LookupTableSortOrder SortOrder { get; set; }
        }

        public class ProjectLookupTables : ClientCollection
        {
            internal List<ProjectLookupTable> Items;

            /// <summary>
            /// Fills a fresh list from d.results; any failure is swallowed.
            /// </summary>
            public override void Update(string json)
            {
                Items = new List<ProjectLookupTable>();

                try
                {
                    var jArray = JObject.Parse(json)["d"]["results"];

                    JsonConvert.PopulateObject(jArray.ToString(), Items, js);
                }
                catch
                {
                }
            }
        }

        public class ProjectLookupEntry : ClientObject
        {
            public Guid AppAlternateId { get; set; }
            public string Description { get; set; }
            public string FullValue { get; set; }
            public Guid Id { get; set; }
            public string InternalName { get; set; }
            public Decimal SortIndex { get; set; }
        }

        public class ProjectLookupEntries : ClientCollection
        {
            internal List<ProjectLookupEntry> Items;

            /// <summary>
            /// Fills a fresh list from d.results; any failure is swallowed.
            /// </summary>
            public override void Update(string json)
            {
                Items = new List<ProjectLookupEntry>();

                try
                {
                    var jArray = JObject.Parse(json)["d"]["results"];

                    JsonConvert.PopulateObject(jArray.ToString(), Items, js);
                }
                catch
                {
                }
            }
        }
        #endregion

        #region CSOM
        public partial class CSOM
        {
            /// <summary>
            /// Stays null when Init finds nothing to send. GetRequest turns that case into an empty
            /// string.
            /// </summary>
            private Request request;

            #region Public
            public CSOM(DraftProject project)
            {
                Init(project);
            }

            public string GetRequest()
            {
                return request == null ? String.Empty : request.ToString();
            }
            #endregion

            #region Private
            /// <summary>
            /// Builds the whole request in one pass. The check-out comes first because the Tasks
            /// and ProjectResources paths are taken from the check-out result. Publish comes last
            /// so that it follows every SetCustomFieldValue call.
            /// </summary>
            private void Init(DraftProject projectData)
            {
                var tasks = projectData.Tasks.Where(t => t.Enabled).ToList();
                var resources = projectData.ProjectResources.Where(t => t.Enabled).ToList();

                // When nothing is enabled, no request is built at all.
                if (tasks.Count == 0 && resources.Count == 0) return;

                request = new Request();

                Element AppContext, AppContextForSite, Projects, CheckedOutProject, Tasks, GetTaskById;
                Element ProjectResources, GetProjectResourceById;
                Guid id;

                id = new Guid("3a609e5f-e2a1-497c-87a2-e5e8a781c096");
                AppContext = request.AddConstructor(id);

                id = new Guid("f256f605-bb33-4d62-b206-72a06a765075");
                // The second constructor takes the first object's path Id as its parameter. Its
                // returned element is not kept, because later paths start from AppContext.
                Parameter p = new Parameter() { ObjectPathId = AppContext.Id.ToString() };
                request.AddConstructor(id, p);

                //  Query paths:
                Projects = request.AddProperty(AppContext, "Projects");
                CheckedOutProject = GetByGuid(Projects, projectData.Id);

                var checkOut = request.AddMethod(CheckedOutProject, "CheckOut");
                // Identity queries are added for both the check-out result and the project path.
                request.AddObjectIdentityQuery(checkOut.Id);
                request.AddObjectIdentityQuery(CheckedOutProject.Id);

                if (tasks.Count > 0)
                {
                    Tasks = request.AddProperty(checkOut, "Tasks");

                    foreach (DraftTask task in tasks)
                    {
                        // One GetByGuid path per enabled task, under the shared Tasks property.
                        // Its custom values are then set against that path.
                        GetTaskById = GetByGuid(Tasks, task.Id);
                        AddCustomParams(GetTaskById, task.Custom);
                    }
                }

                if (resources.Count > 0)
                {
                    ProjectResources = request.AddProperty(checkOut, "ProjectResources");

                    foreach (DraftResource resource in resources)
                    {
                        GetProjectResourceById = GetByGuid(ProjectResources, resource.Id);
                        AddCustomParams(GetProjectResourceById, resource.Custom);
                    }
                }


                // Publish receives a single Boolean parameter with the text "true".
                p = new Parameter() { Type = "Boolean", Text = "true" };
                request.AddMethod(checkOut, "Publish", p);

                request.AddObjectIdentityQuery(checkOut.Id);
            }

            /// <summary>
            /// Emits one SetCustomFieldValue call per dictionary entry. Each call takes two
            /// parameters: the key as a String, then the value. An empty dictionary emits no calls.
            /// </summary>
            private void AddCustomParams(Element parent, Dictionary<string, object> custom)
            {
                List<Parameter> p = new List<Parameter>();

                foreach (var c in custom)
                {
                    // The list is reused, and clearing it first means each call gets exactly that
                    // entry's two parameters. Without it, they would pile up from earlier entries.
                    p.Clear();
                    AddCustomParameter(p, c);
                    request.AddMethod(parent.Id, "SetCustomFieldValue", p);
                }
            }

            private void AddCustomParameter(List<Parameter> parameters, KeyValuePair<string, object> pair)
            {
                Parameter p;
                p = new Parameter() { Type = "String", Text = pair.Key };
                parameters.Add(p);

                p = GetCustomParameter(pair.Value);
                parameters.Add(p);
            }

            private Element GetByGuid(Element parent, Guid guid)
            {
                // The Guid's text comes from Request.GetText and is passed as a parameter of type
                // "Guid".
                var p = new Parameter() { Type = "Guid", Text = Request.GetText(guid) };
                return request.AddMethod(parent, "GetByGuid", p);
            }

            /// <summary>
            /// Maps a value by type. "abc" becomes Type "String" with Text "abc". new[] {"a","b"}
            /// becomes Type "Array" holding one String "a", so later elements are dropped. Any
            /// other type, such as a number or bool from the dynamic parse, returns a Parameter
            /// with Type and Text unset.
            /// </summary>
            private Parameter GetCustomParameter(object value)
            {
                Parameter p = new Parameter();

                if (value is string)
                {
                    p.Type = "String";
                    p.Text = value.ToString();
                }
                if (value is string[])
                {
                    p.Type = "Array";
                    p.Object = new Object() { Type = "String", Text = ((string[])value)[0] };
                }

                return p;
            }

            #endregion

            #region Classes
            // Element class for XML serialization
            public class Element
            {
                /// <summary>
                /// Serialized as the XML attribute Id, which numbers this path or action within the
                /// request.
                /// </summary>
                [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Id")]
                public int Id { get; set; }
            }

            /// <summary>
            /// Root element ObjectPath in the SharePoint client-query namespace. ObjectPathId
            /// refers back to the Id of another element.
            /// </summary>
            [System.Xml.Serialization.XmlRootAttribute(ElementName = "ObjectPath", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class ObjectPath : Element
            {
                [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ObjectPathId")]
                public int ObjectPathId { get; set; }
            }

            #endregion
        }

        #endregion
    }
}
