/*
 * Defines the data objects that ProjectConsumer reads from and sends to the project service as
 * JSON: a polled queue job, projects, tasks and resources, with draft and published forms for
 * projects and tasks. Published objects are filled from replies; ProjectTasks.Update, for example,
 * populates PublishedTask items and then decodes their Custom_ columns in a second pass. Draft
 * objects are built locally, and constructing a DraftTask or a resource creation object registers
 * it in the owning DraftProject's lists, so the DraftProject must exist first. A DraftTask and a
 * DraftProject share their Id with their creation information, and a DraftTask's Endpoint is built
 * from it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PrinoZa
{
    public partial class ProjectConsumer : SharepointConsumer
    {
        #region QueueJob

        /// <summary>
        /// Tracks a queued server job from its JSON status; UpdateJob is public, so the same
        /// instance can be refreshed with each new reply.
        /// </summary>
        public class QueueJob : ClientObject
        {
            JsonSerializerSettings js;

            public Guid Id { get; set; }

            public JobState JobState { get; set; }

            public QueueMsgType MessageType { get; set; }

            public int PercentComplete { get; set; }

            public TimeSpan WaitTime { get; set; }

            /// <summary>
            /// True while Id still holds its default Guid.Empty, for instance when the JSON was
            /// empty or failed before any Id was read.
            /// </summary>
            internal bool IsEmpty { get { return Id == Guid.Empty; } }

            public QueueJob(string json) { UpdateJob(json); }
            
            /// <summary>
            /// Resets PercentComplete to 100 first, so an empty string, a parse failure or a reply
            /// whose first property under "d" is GetById all leave the job reported as complete.
            /// Otherwise the "d" object is handed to InitFromJson, and if PercentComplete is then
            /// below 100 the calling thread is blocked for one second before returning.
            /// </summary>
            public void UpdateJob(string json)
            {
                PercentComplete = 100;

                // Only the empty string is skipped here; a null string reaches JObject.Parse, and
                // the exception it throws is swallowed by the catch below.
                if (json != String.Empty)
                {
                    try
                    {
                        var j = JObject.Parse(json);
                        var d = j["d"];
                        // If "d" is missing, is not an object, or is an empty object, this cast or
                        // the Name read below throws, and the catch leaves PercentComplete at 100.
                        JProperty p = (JProperty)d.First;
                        // A reply whose first property is named GetById is not read as job data.
                        if (p.Name != "GetById")
                        {
                            InitFromJson(d.ToString());
                            // Task.Delay(1000).Wait() blocks synchronously for about one second,
                            // so a call from the constructor also takes that long to finish.
                            if (PercentComplete < 100) Task.Delay(1000).Wait();
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }

        #endregion
        #region Project

        /// <summary>
        /// Calendar data nested inside Project and ProjectTask replies.
        /// </summary>
        public class Calendar : ClientObject
        {
            public DateTime Created { get; set; }

            public Guid Id { get; set; }

            public bool IsStandardCalendar { get; set; }

            public DateTime Modified { get; set; }

            public string Name { get; set; }
        }

        /// <summary>
        /// Describes a project to be created; the constructor sets a fixed EnterpriseProjectTypeId
        /// and Description instead of taking them from the caller, and marks the object IsNew.
        /// </summary>
        public class ProjectCreationInformation : ClientObject
        {
            public Guid EnterpriseProjectTypeId { get; set; }

            public Guid Id { get; set; }

            public DateTime Start { get; set; }

            public string Name { get; set; }

            public string Description { get; set; }

            public ProjectCreationInformation(Guid pid, string name, DateTime start)
            {
                Id = pid;
                EnterpriseProjectTypeId = Guid.Parse("09fa52b4-059b-4527-926e-99f9be96437a");
                Name = name;
                Description = "Created with Project Plan 365";
                Start = start;
                IsNew = true;
            }
        }

        /// <summary>
        /// Fields shared by published and draft projects. Id and CreationInformation carry
        /// JsonIgnore, so Newtonsoft serialization neither writes nor reads them, and they must be
        /// set in code, as the derived constructors do.
        /// </summary>
        public class Project : ClientObject
        {
            [JsonIgnore]
            public ProjectCreationInformation CreationInformation { get; set; }
            
            [JsonIgnore]
            public Guid Id { get; set; }

            public DateTime CreatedDate { get; set; }

            public DateTime LastSavedDate { get; set; }

            public bool IsCheckedOut { get; set; }

            public DateTime LastPublishedDate { get; set; }

            public string ProjectSiteUrl { get; set; }

            public ProjectType ProjectType { get; set; }

            public Guid TaskListId { get; set; }

            public DateTime CheckedOutDate { get; set; }

            public string CheckOutDescription { get; set; }

            public Guid CheckOutId { get; set; }

            public string Description { get; set; }

            public DateTime StartDate { get; set; }

            public string Name { get; set; }

            public Calendar Calendar { get; set; }

            public DateTime StatusDate { get; set; }

            public short WeekStartDay { get; set; }

            public short FiscalYearStartMonth { get; set; }

            public DateTime DefaultStartTime { get; set; }

            public DateTime DefaultFinishTime { get; set; }

            public int MinutesPerDay { get; set; }

            public int MinutesPerWeek { get; set; }

            public double DefaultStandardRate { get; set; }

            public WorkFormat DefaultWorkFormat { get; set; }

            public bool SplitInProgress { get; set; }

            public string CurrencyCode { get; set; }

            public int CurrencyDigits { get; set; }

            public CurrencySymbolPosition CurrencyPosition { get; set; }

            public string CurrencySymbol { get; set; }

            public DateTime FinishDate { get; set; }

            public bool IsEnterpriseProject { get; set; }

            public bool NewTasksAreManual { get; set; }

            public bool ScheduledFromStart { get; set; }

            public bool ShowEstimatedDurations { get; set; }

            public short DaysPerMonth { get; set; }

            public TaskType DefaultTaskType { get; set; }
        }

        /// <summary>
        /// A project read from the service; its Tasks property is a ProjectTasks, whose Update
        /// fills the task list from a reply.
        /// </summary>
        public class PublishedProject : Project
        {
            internal string ObjectID;

            internal List<ClientObject> Items;

            public ProjectTasks Tasks { get; set; } 
            public ProjectLinks TaskLinks { get; set; }
            public ProjectResources ProjectResources { get; set; }

            public ProjectAssignments Assignments { get; set; }

            public PublishedTask ProjectSummaryTask { get; set; }

            public Guid SummaryTaskId { get; set; }

            internal DraftProject Draft { get; set; }

            /// <summary>
            /// Used for a new project: an empty pid is replaced by a fresh Guid, and an empty name
            /// by "Project_" plus that Guid in its hyphenated form. A null name is not equal to
            /// String.Empty and stays null. This constructor sets neither Endpoint nor IsRead and
            /// leaves Items null.
            /// </summary>
            public PublishedProject(Guid pid, string name)
            {
                Id = pid == Guid.Empty ? Guid.NewGuid() : pid;
                Name = name == String.Empty ? "Project_" + Id.ToString() : name;
            }

            /// <summary>
            /// Used to read an existing project: Endpoint becomes Projects('&lt;guid&gt;') built
            /// from the pid, the object is flagged IsRead, and Items starts empty. The pid is taken
            /// as given, even when it is Guid.Empty.
            /// </summary>
            public PublishedProject(Guid pid)
            {
                Id = pid;
                Endpoint = "Projects('" + Id.ToString() + "')";
                IsRead = true;
                Items = new List<ClientObject>();
            }
        }

        /// <summary>
        /// A locally built project awaiting creation. Objects created against it add themselves to
        /// its lists, so the constructor must have created those lists before any DraftTask or
        /// ProjectResourceCreationInformation is built with it.
        /// </summary>
        public class DraftProject : Project
        {
            internal string ObjectID;

            internal List<DraftTask> Tasks { get; set; }

            /// <summary>
            /// Maps an integer key to a DraftTask; the DraftTask constructor adds to Tasks but not
            /// here, so entries must be added separately.
            /// </summary>
            internal Dictionary<int, DraftTask> TaskLookup;

            internal List<DraftLink> TaskLinks { get; set; }

            internal List<DraftResource> ProjectResources { get; set; }

            internal List<DraftAssignment> Assignments { get; set; }

            /// <summary>
            /// Maps an integer key to a DraftResource; ProjectResourceCreationInformation's
            /// constructor does not add to it.
            /// </summary>
            internal Dictionary<int, DraftResource> ResourceLookup;

            /// <summary>
            /// Receives each task and resource creation object as it is constructed, so its order
            /// is the order in which they were created.
            /// </summary>
            internal List<ClientObject> ItemsCreate;

            /// <summary>
            /// Receives each DraftTask after its creation information has gone to ItemsCreate.
            /// </summary>
            internal List<ClientObject> ItemsUpdate;

            /// <summary>
            /// The same pid becomes both Id and CreationInformation.Id, and an empty pid is not
            /// replaced, unlike in PublishedProject's first constructor.
            /// </summary>
            public DraftProject(Guid pid, string name, DateTime start)
            {
                Id = pid;
                CreationInformation = new ProjectCreationInformation(pid, name, start);
                Tasks = new List<DraftTask>();
                TaskLinks = new List<DraftLink>();
                ProjectResources = new List<DraftResource>();
                Assignments = new List<DraftAssignment>();
                TaskLookup = new Dictionary<int, DraftTask>();
                ResourceLookup = new Dictionary<int, DraftResource>();
                ItemsCreate = new List<ClientObject>();
                ItemsUpdate = new List<ClientObject>();
            }
        }

        #endregion
        #region Task

        public class ProjectTaskCreationInformation : ClientObject
        {
            public Guid AddAfterId { get; set; }

            public string Duration { get; set; }

            public DateTime Finish { get; set; }

            public Guid Id { get; set; }

            public bool IsManual { get; set; }

            public string Name { get; set; }

            public string Notes { get; set; }

            public Guid ParentId { get; set; }

            public DateTime Start { get; set; }

            /// <summary>
            /// Gets a new Guid, the Tasks/Add endpoint and IsNew, then adds itself to the project's
            /// ItemsCreate. A null project throws NullReferenceException at that last step, after
            /// the other values are already set.
            /// </summary>
            public ProjectTaskCreationInformation(DraftProject _project)
            {
                Id = Guid.NewGuid();
                Endpoint = "Tasks/Add";
                IsNew = true;
                _project.ItemsCreate.Add(this); // always go to ItemsCreate
            }
        }

        /// <summary>
        /// Task fields shared by draft and published tasks. Many values come in pairs, such as
        /// Duration and DurationTimeSpan; these are separate properties, and nothing here converts
        /// between them.
        /// </summary>
        public class ProjectTask : ClientObject
        {
            [JsonIgnore]
            public ProjectTaskCreationInformation CreationInformation { get; set; }

            public double FixedCost { get; set; }

            public bool IsActive { get; set; }

            public bool IsEffortDriven { get; set; }

            public bool IsLockedByManager { get; set; }

            /// <summary>
            /// Holds custom field values under keys such as "Custom_B". JsonIgnore keeps it out of
            /// serialization, so ProjectTasks.Update builds it by hand, and DraftTask.Enabled reads
            /// it.
            /// </summary>
            [JsonIgnore]
            public Dictionary<string, object> Custom;

            public bool IsManual { get; set; }

            public bool IsMarked { get; set; }

            public bool IsMilestone { get; set; }

            public bool LevelingAdjustsAssignments { get; set; }

            public bool LevelingCanSplit { get; set; }

            public string LevelingDelay { get; set; }

            public TimeSpan LevelingDelayTimeSpan { get; set; }

            public int OutlineLevel { get; set; }

            public int PercentComplete { get; set; }

            public int PercentPhysicalWorkComplete { get; set; }

            public int Priority { get; set; }

            public string RemainingDuration { get; set; }

            public TimeSpan RemainingDurationTimeSpan { get; set; }

            public DateTime Start { get; set; }

            public TaskType TaskType { get; set; }

            public bool UsePercentPhysicalWorkComplete { get; set; }

            public DateTime Finish { get; set; }

            public TimeSpan DurationTimeSpan { get; set; }

            public string Duration { get; set; }

            public DateTime Deadline { get; set; }

            public double ActualCost { get; set; }

            public DateTime ActualFinish { get; set; }

            public DateTime ActualStart { get; set; }

            public string Work { get; set; }

            public TimeSpan ActualWorkTimeSpan { get; set; }

            public string ActualWork { get; set; }

            public Calendar Calendar { get; set; }

            public DateTime Completion { get; set; }

            public DateTime ConstraintStartEnd { get; set; }

            public ConstraintType ConstraintType { get; set; }

            public string Contact { get; set; }

            public double Cost { get; set; }

            public TimeSpan WorkTimeSpan { get; set; }
        }

        public class ProjectTasks : ClientCollection
        {
            internal List<PublishedTask> Items;

            /// <summary>
            /// Replaces Items on each call, then reads the same JSON twice: once into PublishedTask
            /// objects for the named properties, and once as ExpandoObject rows for the Custom_
            /// columns, matching row i to Items[i].
            /// </summary>
            public override void Update(string json)
            {
                Items = new List<PublishedTask>();
                try
                {
                    // Expects the shape {"d": {"results": [...]}}; a missing "d" or "results"
                    // throws, and the exception reaches the caller.
                    var obj = JObject.Parse(json)["d"]["results"];

                    // PopulateObject adds one PublishedTask per array element, in array order,
                    // using the shared ClientObject.js settings; the index pairing below relies on
                    // this ordering.
                    JsonConvert.PopulateObject(obj.ToString(), Items, ClientObject.js);
                    // Every task gets an empty Custom dictionary before decoding, so a task with
                    // no Custom_ columns still has a non-null, empty one.
                    foreach(var t in Items) t.Custom = new Dictionary<string, object>();

                    // custom fieldsare not deserialised, so we manually decode them here
                    var converter = new ExpandoObjectConverter();
                    // Parses the whole reply again; ExpandoObjectConverter turns nested objects
                    // into ExpandoObject, so each row can be read as a string-keyed dictionary.
                    dynamic expObj = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(json, converter);

                    int i = 0;
                    foreach (var c in expObj.d.results)
                    {
                        var row = (IDictionary<string, object>)c;
                        // Both passes walk the same results array, so the i-th row belongs to the
                        // i-th task; for example, the third row's Custom_ values go to Items[2].
                        var task = Items[i++]; // arrays match
                        foreach (var column in row)
                        {
                            // Named properties were already set by PopulateObject; only keys
                            // starting with Custom_ are handled in this pass.
                            if (column.Key.StartsWith("Custom_"))
                            {
                                // Only the first and third underscore-separated parts are kept, so
                                // "Custom_A_B" is stored as "Custom_B". A key with a single
                                // underscore, or a repeated short key, is skipped.
                                var fields = column.Key.Split("_".ToCharArray());
                                // An object value is reduced to the first element of its "results"
                                // collection, and any other value is stored as it is. A column
                                // that does not decode is skipped; the other columns and rows keep theirs.
                                try { task.Custom.Add(fields[0] + "_" + fields[2], column.Value is IDictionary<string, object> ? ((dynamic)column.Value).results[0] : column.Value); } catch { }
                            }
                        }
                    }
                }
                catch
                {
                    // Rethrows with the original stack trace, so the caller sees the failure with
                    // Items empty or only partly filled.
                    throw;
                }
            }
        }

        /// <summary>
        /// A task added to a DraftProject. Its Id and Name are JsonIgnore, so neither is
        /// serialized.
        /// </summary>
        public class DraftTask : ProjectTask
        {
            /// <summary>
            /// True only when Custom exists and holds at least one entry; the constructor does not
            /// create Custom, so a new DraftTask starts disabled.
            /// </summary>
            internal bool Enabled { get { return Custom != null && Custom.Count > 0; } }
            [JsonIgnore]
            public Guid Id { get; set; }

            [JsonIgnore]
            public string Name { get; set; }

            /// <summary>
            /// Creates its creation information first, which registers that object in ItemsCreate,
            /// then takes the same Guid as Id and builds the Endpoint Tasks('&lt;guid&gt;') from
            /// it. It then adds itself to Tasks and ItemsUpdate, so each DraftTask yields one
            /// ItemsCreate entry and one ItemsUpdate entry, in that order.
            /// </summary>
            public DraftTask(DraftProject _project)
            {
                CreationInformation = new ProjectTaskCreationInformation(_project);
                Id = CreationInformation.Id;
                Endpoint = "Tasks('" + Id.ToString() + "')";
                _project.Tasks.Add(this); // also in Tasks for queyr
                _project.ItemsUpdate.Add(this); // all else goes to ItemsUpdate
            }
        }

        /// <summary>
        /// A task read from the service. Unlike DraftTask, its Id and Name are serialized, so
        /// ProjectTasks.Update fills them from the reply.
        /// </summary>
        public class PublishedTask : ProjectTask
        {
            public Guid Id { get; set; }

            public string Name { get; set; }

            public PublishedTask Parent { get; set; }

            public TimeSpan BaselineWorkTimeSpan { get; set; }

            public string BaselineWork { get; set; }

            public DateTime BaselineStart { get; set; }

            public DateTime BaselineFinish { get; set; }

            public TimeSpan BaselineDurationTimeSpan { get; set; }

            public string BaselineDuration { get; set; }

            public double BaselineCost { get; set; }

            public TimeSpan ActualDurationTimeSpan { get; set; }

            public DateTime Created { get; set; }

            public bool IsCritical { get; set; }

            public DateTime EarliestStart { get; set; }

            public DateTime EarliestFinish { get; set; }

            public TimeSpan FinishSlackTimeSpan { get; set; }

            public TimeSpan FreeSlackTimeSpan { get; set; }

            public DateTime LatestStart { get; set; }

            public DateTime LatestFinish { get; set; }

            public string Notes { get; set; }

            public bool IsOverAllocated { get; set; }

            public string OutlinePosition { get; set; }

            public int PercentWorkComplete { get; set; }

            public bool IsRecurring { get; set; }

            public TimeSpan RegularWorkTimeSpan { get; set; }

            public double RemainingCost { get; set; }

            public TimeSpan RemainingWorkTimeSpan { get; set; }

            public bool IsRolledUp { get; set; }

            public DateTime Resume { get; set; }

            public TimeSpan StartSlackTimeSpan { get; set; }

            public DateTime Stop { get; set; }

            public bool IsSummary { get; set; }

            public TimeSpan TotalSlackTimeSpan { get; set; }

            public string WorkBreakdownStructure { get; set; }
        }

        #endregion
        #region Resource

        /// <summary>
        /// Describes a resource to be added to a DraftProject.
        /// </summary>
        public class ProjectResourceCreationInformation : ClientObject
        {
            public string Account { get; set; }

            public string Email { get; set; }

            public Guid Id { get; set; }

            public string Name { get; set; }

            public string Notes { get; set; }

            /// <summary>
            /// Gets a new Guid, the given name, the ProjectResources/Add endpoint and IsNew, then
            /// adds itself to the project's ItemsCreate; unlike DraftTask, it adds nothing to
            /// ItemsUpdate or ResourceLookup.
            /// </summary>
            public ProjectResourceCreationInformation(DraftProject _project, string _name)
            {
                Id = Guid.NewGuid();
                Name = _name;
                Endpoint = "ProjectResources/Add";
                IsNew = true;
                _project.ItemsCreate.Add(this); // always to ItemsCreate
            }
        }

        /// <summary>
        /// Resource fields; as with tasks, many values appear as a string and a separate TimeSpan
        /// property.
        /// </summary>
        public class ProjectResource : ClientObject
        {
            [JsonIgnore]
            public ProjectResourceCreationInformation CreationInformation { get; set; }

            public bool IsBudgeted { get; set; }

            public bool IsGenericResource { get; set; }

            public bool IsOverAllocated { get; set; }

            public DateTime Modified { get; set; }

            /// <summary>
            /// JsonIgnore, and not created here, so Custom stays null until code assigns it.
            /// </summary>
            [JsonIgnore]
            public Dictionary<string, object> Custom;

            public string Notes { get; set; }

            public double OvertimeCost { get; set; }

            public string OvertimeWork { get; set; }

            public TimeSpan OvertimeWorkTimeSpan { get; set; }

            public string PeakWork { get; set; }

            public TimeSpan PeakWorkTimeSpan { get; set; }

            public int PercentWorkComplete { get; set; }

            public string RegularWork { get; set; }

            public TimeSpan RegularWorkTimeSpan { get; set; }

            public double RemainingCost { get; set; }

            public double RemainingOvertimeCost { get; set; }

            public string RemainingOvertimeWork { get; set; }

            public TimeSpan RemainingOvertimeWorkTimeSpan { get; set; }

            public string RemainingWork { get; set; }

            public TimeSpan RemainingWorkTimeSpan { get; set; }

            public double ScheduleCostVariance { get; set; }

            public DateTime Start { get; set; }

            public string Work { get; set; }

            public TimeSpan WorkTimeSpan { get; set; }

            public DateTime Finish { get; set; }

            public double ActualCost { get; set; }

            public string ActualCostWorkPerformed { get; set; }

            public TimeSpan ActualCostWorkPerformedTimeSpan { get; set; }

            public double ActualOvertimeCost { get; set; }

            public string ActualOvertimeWork { get; set; }

            public TimeSpan ActualOvertimeWorkTimeSpan { get; set; }

            public string ActualWork { get; set; }

            public TimeSpan ActualWorkTimeSpan { get; set; }

            public DateTime AvailableFrom { get; set; }

            public DateTime AvailableTo { get; set; }

            public string WorkVariance { get; set; }

            public double BaselineCost { get; set; }

            public TimeSpan BaselineWorkTimeSpan { get; set; }

            public double BudetCostWorkPerformed { get; set; }

            public double BudgetedCost { get; set; }

            public double BudgetedCostWorkScheduled { get; set; }

            public string BudgetedWork { get; set; }

            public TimeSpan BudgetedWorkTimeSpan { get; set; }

            public double Cost { get; set; }

            public double CostVariance { get; set; }

            public double CostVarianceAtCompletion { get; set; }

            public DateTime Created { get; set; }

            public double CurrentCostVariance { get; set; }

            public string BaselineWork { get; set; }

            public TimeSpan WorkVarianceTimeSpan { get; set; }

            public string Phonetics { get; set; }

            public double MaximumCapacity { get; set; }

            public string MaterialLabel { get; set; }

            public string Initials { get; set; }

            public string Group { get; set; }

            public string Email { get; set; }

            public double CostPerUse { get; set; }

            public string CostCenter { get; set; }

            public string Code { get; set; }

            public bool CanLevel { get; set; }

            public double StandardRate { get; set; }

            public StandardRateFormat StandardRateUnits { get; set; }
        }

        #endregion
    }
}
